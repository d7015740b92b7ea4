// Stand-in for the Unity engine: renders nothing. The social platform; by default a local one whose user never signs in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}

	class LocalPlatform : ISocialPlatform, ILocalUser {
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return false; } }
		public void ShowAchievementsUI() { Debug.Log("Social: no achievements UI"); }

		public void Authenticate(Action<bool> callback) {
			if (callback != null)
				callback(false);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Authenticate(callback); }
	}
}

namespace UnityEngine {
	public static class Social {
		static ISocialPlatform active;

		// Setting null brings back the local platform.
		public static ISocialPlatform Active { get { return active ?? (active = new LocalPlatform()); } set { active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}

namespace UnityEngine.UI {
	// Only here so that `using UnityEngine.UI;` compiles: the game uses none of its types.
	public static class Placeholder { }
}
