// Stand-in for the analytics plug-in: renders nothing and sends nothing; it only counts sessions.
public class AppMetrica {
	static AppMetrica instance;
	int resumes, pauses;

	public static AppMetrica Instance { get { return instance ?? (instance = new AppMetrica()); } }
	internal static void ResetState() { instance = null; }
	public int ResumeCount { get { return resumes; } }   // host side: calls so far
	public int PauseCount { get { return pauses; } }
	public void OnResumeApplication() { resumes++; }
	public void OnPauseApplication() { pauses++; }
}
