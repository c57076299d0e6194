using System.Collections.Generic;
using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// Locks the items of the scroll view it sits on, from m_beginIndex to m_endIndex (-1: from the
	/// type's free count, and to the last item). Each locked item gets a child LockIcon that opens
	/// the mini shop; an item cell also shows its own lock. The ingredients of a
	/// DragItemScrollViewController are food, the other lists decorations.
	/// </summary>
	public class RewardManager : MonoBehaviour
	{
		public List<GameObject> m_utils;
		public string m_lockKey;
		public int m_beginIndex = -1;
		public int m_endIndex = -1;
		public Sprite m_lockSprite;

		private int m_lockBegin = 0;
		private int m_lockEnd = -1;

		public void AddLock()
		{
			m_lockBegin = m_beginIndex < 0 ? DecorationConfig.Instance.Decorations[m_lockKey].freeCount : m_beginIndex;
			m_lockEnd = m_endIndex < 0 ? m_utils.Count - 1 : Mathf.Min(m_endIndex, m_utils.Count - 1);
			UnlockManager.UnlockContent content = UnlockManager.UnlockContent.UnlockDecoration;
			if (GetComponent<DragItemScrollViewController>() != null)
			{
				content = UnlockManager.UnlockContent.UnlockFood;
			}
			for (int i = m_lockBegin; i <= m_lockEnd; i++)
			{
				string id = m_lockKey + "_" + i;
				if (!UnlockManager.instance.Islocked(content, UnlockManager.UnLockType.UnLockMiniShop, UnlockManager.UnLockTime.Forever, id))
				{
					continue;
				}
				GameObject item = m_utils[i];
				GameObject lockObj = new GameObject("Lock", item.transform is RectTransform ? typeof(RectTransform) : typeof(Transform));
				lockObj.transform.SetParent(item.transform, false);
				LockIcon icon = lockObj.AddComponent<LockIcon>();
				icon.id = id;
				icon.lockSprite = m_lockSprite;
				icon.unlockType = UnlockManager.UnLockType.UnLockMiniShop;
				icon.unlockTime = UnlockManager.UnLockTime.Forever;
				icon.unlockContent = content;
				icon.isLocked = true;
				ItemCell cell = item.GetComponent<ItemCell>();
				if (cell != null)
				{
					cell.SetItemLocked(true);
					icon.UnlockedAction += (LockIcon unlocked) =>
					{
						cell.SetItemLocked(false);
					};
				}
			}
		}

		/// <summary>
		/// True when the item at index is locked and its unlock was asked for, so the caller drops
		/// the click or drag.
		/// </summary>
		public bool Requeset(GameObject item, int index)
		{
			if (index < m_lockBegin || index > m_lockEnd)
			{
				return false;
			}
			LockIcon icon = item.GetComponentInChildren<LockIcon>();
			return icon != null && icon.Requeset();
		}
	}
}
