using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// A paged view: show the page at an index, and report whether paging loops.
    /// </summary>
    public interface IPage
    {
        void ShowPage(int index);
        bool PageIsLoop();
    }
}
