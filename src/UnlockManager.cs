/*
 * Answers and records unlock state through one lazily created shared instance, storing each flag
 * as a PlayerPrefs int where only 1 reads as set. Islocked and SaveToolUnlock build the same tool
 * key from the unlock type and id, so a tool saved under one UnLockType still reads as locked when
 * asked for under another. Forever writes go to disk at once through PlayerPrefs.Save, while Once
 * unlocks sit only in an in-memory set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// What the player owns and has unlocked: the purchased packs, the tools unlocked one by one,
	/// the finished levels and whether the game was rated, kept in PlayerPrefs. A tool unlocked
	/// for UnLockTime.Once holds until the next launch (Init).
	/// </summary>
	public class UnlockManager
	{
		public enum UnLockType
		{
			UnLockCoin,
			UnLockVideo,
			UnLockInterstitial,
			UnLockIap,
			UnLockMiniShop
		}

		public enum UnLockTime
		{
			Forever,
			Once
		}

		public enum UnlockContent
		{
			UnlockNone = 0,
			UnlockDecoration = 1,
			UnlockFood = 2
		}

		private static UnlockManager m_instance;
		public static UnlockManager instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new UnlockManager();
				}
				return m_instance;
			}
		}

		private HashSet<string> m_onceUnlocked = new HashSet<string>();

		public void Init()
		{
			m_onceUnlocked.Clear();
		}

		public bool isAllUnlocked { get { return PlayerPrefs.GetInt("unlock_all", 0) == 1; } }
		public bool isDecorationUnlocked { get { return PlayerPrefs.GetInt("unlock_decoration", 0) == 1; } }
		public bool isFoodUnlocked { get { return PlayerPrefs.GetInt("unlock_food", 0) == 1; } }
		public bool isAdsUnlocked { get { return PlayerPrefs.GetInt("unlock_ads", 0) == 1; } }

		public void setAllUnlocked(bool unlocked) { SaveFlag("unlock_all", unlocked); }
		public void setDecorationUnlocked(bool unlocked) { SaveFlag("unlock_decoration", unlocked); }
		public void setFoodUnlocked(bool unlocked) { SaveFlag("unlock_food", unlocked); }
		public void setAdsUnlocked(bool unlocked) { SaveFlag("unlock_ads", unlocked); }

		/// <summary>
		/// Pack flags are checked first: if everything is unlocked, or the pack matching content
		/// is, it returns false without reading any tool key, and UnlockNone matches no pack. The
		/// time argument is not read, so Once and Forever unlocks count alike. Example: type
		/// UnLockCoin with id "7" checks the key tool_unlock_UnLockCoin_7 and the once set.
		/// </summary>
		public bool Islocked(UnlockContent content, UnLockType type, UnLockTime time, string id)
		{
			if (isAllUnlocked
				|| (content == UnlockContent.UnlockDecoration && isDecorationUnlocked)
				|| (content == UnlockContent.UnlockFood && isFoodUnlocked))
			{
				return false;
			}
			string key = ToolKey(type, id);
			return !(PlayerPrefs.GetInt(key, 0) == 1 || m_onceUnlocked.Contains(key));
		}

		public void SaveToolUnlock(UnLockType type, UnLockTime time, string id)
		{
			string key = ToolKey(type, id);
			if (time == UnLockTime.Once)
			{
				m_onceUnlocked.Add(key);
			}
			else
			{
				SaveFlag(key, true);
			}
		}

		public int GetLvCompleteCount()
		{
			return PlayerPrefs.GetInt("lv_complete_count", 0);
		}

		/// <summary>
		/// Read-then-write increment, so the first call stores 1.
		/// </summary>
		public void SaveLvCompleteCount()
		{
			PlayerPrefs.SetInt("lv_complete_count", GetLvCompleteCount() + 1);
			PlayerPrefs.Save();
		}

		public bool GetRateused()
		{
			return PlayerPrefs.GetInt("rate_used", 0) == 1;
		}

		public void SaveRateused()
		{
			SaveFlag("rate_used", true);
		}

		private static string ToolKey(UnLockType type, string id)
		{
			return "tool_unlock_" + type + "_" + id;
		}

		private static void SaveFlag(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
