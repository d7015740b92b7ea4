/*
 * Declares what the ui, the location scene, strings, subtitles, speech, audio and the script
 * runner offer, so that Scenario and the others call them through Main without knowing their
 * classes; Scenario passes ids as hash codes of names.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The interface objects that Main sets up and hands out through its static properties.
/// </summary>
public interface UIInterface
{
	void ApplyInterface();
	void PostEvent(UIEvents eventType, Vector3 pointOnScreen);
	void PostEvent(string eventName);
	Vector3 GetCursorPosition();
	void SetShowCursor(bool show);
	UI.Cursor2 FindCursor(string name);
	Font GetFont();
	int FindFontSize(float constantSize);
	Case Case();
	Star Star();
	Map Map();
	void UpdateCase();
	void ScrollCaseToEnd();
	void ShowInfo(int textId);
	/// <summary>
	/// ShowAnim and ShowVideo return seconds, which Scenario's uianim and video commands wait out.
	/// </summary>
	float ShowAnim(int id);
	float ShowVideo(string videoNamed);
	void StopVideo();
	/// <summary>
	/// Gets the ids of the dialog's enabled lines; Dialogs.Click later takes an index into that
	/// same list.
	/// </summary>
	void OpenDialog(List<int> lines);
	void UseStar(Action action);
	Action GetAction();
	void SetAction(Action action);
	void ValidateAction(int objectId);
	void SelectItem(int itemId);
	void SelectItem(string item, Vector2 pointerPosition);
	void SetFocusedObject(string text = null, SceneObject sceneObject = null);
	void LockFocusedObject(bool locked);
	/// <summary>
	/// Scenario waits after a fader until CheckFader returns true.
	/// </summary>
	float SetFader(int textId, string eventName, bool fadeIn = true);
	void RemoveFader();
	bool CheckFader();
	void SetCredits();
	void SkipCredits();
	/// <summary>
	/// Scenario's credits command waits while this returns true.
	/// </summary>
	bool CheckCredits();
	void ShowIntroMenu();
	void ShowMainMenu();
}

public interface SceneInterface
{
	string GetLocationName();
	AudioClip GetMusic();
	AudioClip GetSoundEffect();
	MapPart GetCurrentMap();
	Dialogs Dialogs();
	void Export(ref List<int> values);
	void Import(List<int> values);
	/// <summary>
	/// Takes the hash code of a name; Scenario's anim reads a null result as meaning the word names
	/// a location.
	/// </summary>
	SceneObject FindSceneObject(int objectId);
	SceneObject TraceScene(Vector2 pointInWorld, bool extended);
	void GatherActions(string name, ref List<string> list);
	bool ExecuteScenario(Action action, string name, string item = null);
	bool IsPlayScenario();
	void MoveToPoint(Vector2 pointInWorld);
	bool FindController(string name);
	string GetActiveController();
	bool SetActiveController(string name);
	void SetupActiveController();
	void GenerateShape(SceneObject sceneObject, Texture2D shapeTexture);
	void OnUserClicksDialog(int index);
	void ApplyVolume();
	void ApplyInterface();
}

public interface StringsInterface
{
	string GetString(int id);
	string GetStringByIndex(int index);
	string TranslateString(string key);
	int GetFirstStringIndex(int id);
	int GetLastStringIndex(int id);
	void SetFirstString(int id);
}

public interface SubtitlesInterface
{
	void SetAlign(bool dialogShown);
	void ShowText(string text, float duration);
}

public interface SpeakInterface
{
	float Say(string character, string key);
	bool IsPlay();
	void Skip();
	void ApplyVolume();
	void Remove();
}

public interface AudioInterface
{
	void PlaySound(string name);
	void ApplyVolume();
	void Remove();
}

public interface ScenarioInterface
{
	/// <summary>
	/// False for a script that does not parse, which leaves the running one as it is.
	/// </summary>
	bool Load(string text);
	bool IsPlay();
	/// <summary>
	/// Ends what Scenario waits on now, except fader and credits waits.
	/// </summary>
	void SkipCommand(bool fast);
}
