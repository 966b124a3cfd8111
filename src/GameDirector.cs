using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the game's parts for the whole run: the stage, touch, dialogs, user asset and playground
/// of the current scene, the sound and music switches, and scene loading. Created before the first
/// scene loads and kept across scenes.
/// </summary>
public class GameDirector : MonoBehaviour {
	public static GameDirector Instance { get; private set; }

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void OnRuntimeMethodLoad() {
		var instance = FindObjectOfType<GameDirector>();
		if (instance == null) {
			instance = new GameObject("GameDirector").AddComponent<GameDirector>();
		}
		DontDestroyOnLoad(instance);
		GameDirector.Instance = instance;
	}

	public GameStage stage;
	public TouchController touchController;
	public UIDialogManager dialogs;
	public UserAssets asset;
	public PlaygroundSetting playgroundSetting;

	public AudioClip clipButtonClick;
	public AudioClip clipMusic;
	public bool isSoundON = true;
	public bool isMusicON = true;
	private AudioSource soundSource;
	private AudioSource musicSource;

	public event EventHandler SettingChanged;

	void Awake() {
		Instance = this;
		soundSource = gameObject.AddComponent<AudioSource>();
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;

		// The asset registers itself in its Awake and lives as long as the director.
		gameObject.AddComponent<UserAssets>();
		asset.Login();
	}

	void Start() {
		musicSource.clip = clipMusic;
		if (isMusicON) {
			musicSource.Play();
		}
	}

	void Update() {
		// Each dialog handles the back key itself while it is on top; with none open it asks to exit.
		if (Input.GetKeyDown(KeyCode.Escape) && dialogs != null && !dialogs.IsDlgShowing()) {
			dialogs.ShowGameDialog("CanvasPopupGameExit", true);
		}
	}

	public virtual void OnSettingChanged(EventArgs e) {
		EventHandler handler = SettingChanged;
		if (handler != null) {
			handler(this, e);
		}
	}

	public void gameSoundONOFF() {
		isSoundON = !isSoundON;
	}

	public void gameMusicONOFF() {
		isMusicON = !isMusicON;
		if (isMusicON) {
			musicSource.Play();
		} else {
			musicSource.Stop();
		}
	}

	public void PlaySound(AudioClip clip) {
		if (isSoundON && clip != null) {
			soundSource.PlayOneShot(clip);
		}
	}

	public void PlaySoundButtonClick() {
		PlaySound(clipButtonClick);
	}

	public void CreatePrefUntil(GameObject pref, Vector2 pos, float seconds) {
		GameObject obj = Instantiate(pref, pos, Quaternion.identity);
		Destroy(obj, seconds);
	}

	public static void UpdateUIText(Transform tr, string text) {
		if (tr == null) {
			return;
		}
		tr.GetComponent<Text>().text = text;
	}

	public void LoadScene(string name, LoadSceneMode mode) {
		SceneManager.LoadScene(name, mode);
	}
}
