// Stand-in for the games-service sign-in plug-in: renders nothing and talks to no server. The local
// user signs in at once; reported progress is kept in memory per achievement id; callbacks answer success.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
		static PlayGamesPlatform instance;
		readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		bool signedIn;

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
		internal static void ResetState() { instance = null; }
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return signedIn; } }
		public void SignOut() { signedIn = false; }

		// The screen lists the progress held for each achievement id reported.
		public void ShowAchievementsUI() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, double> p in progress)
				lines.Add(p.Key + " " + p.Value);
			Debug.Log("PlayGamesPlatform: achievements UI: " + (lines.Count == 0 ? "no achievement reported" : string.Join(", ", lines.ToArray())));
		}

		// Makes Instance the Social.Active platform.
		public static PlayGamesPlatform Activate() {
			Social.Active = Instance;
			return Instance;
		}

		public void Authenticate(Action<bool> callback) {
			signedIn = true;
			if (callback != null)
				callback(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			this.progress[achievementID] = progress;
			if (callback != null)
				callback(true);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback) {
			ReportProgress(achievementID, GetProgress(achievementID) + steps, callback);
		}

		// Host side: the last reported percentage or the summed increments, 0 when none.
		public double GetProgress(string achievementID) {
			double v;
			return progress.TryGetValue(achievementID, out v) ? v : 0.0;
		}
	}
}

namespace GooglePlayGames.BasicApi {
	// Only here so that `using GooglePlayGames.BasicApi;` compiles: the game uses none of its types.
	public static class Placeholder { }
}
