/*
 * Plays background music, sound effects and voice clips, each chosen by enum index into a clip
 * array assigned in the inspector. Awake adds one looping AudioSource for music and 16 each for
 * effects and voice. Every frame, Update copies the mute flags and volumes in the shared
 * SoundVolume onto all of them. Instance finds the manager in the scene on first use. A MuteBGM
 * call takes effect in the next Update, which stops the track or restarts the last one requested.
 */
using UnityEngine;

/// <summary>
/// Serializable so the settings can be edited in the inspector.
/// </summary>
[System.Serializable]
public class SoundVolume{
	public float BGM = 1.0f;
	public float Voice = 1.0f;
	public float SE = 1.0f;
	public bool VCMute = false;
	public bool SEMute = false;
	public bool BGMMute = false;

	//初期化
	public void Init(){
		BGM  = 1f;
		Voice = 1f;
		SE = 1f;
		VCMute = false;
		SEMute = false;
		BGMMute = false;
	}
}

public class SoundManager : MonoBehaviour {
	protected static SoundManager instance;

	private AudioSource BGMsource;
	private AudioSource[] SEsources = new AudioSource[16];
	private AudioSource[] VoiceSources = new AudioSource[16];

	public AudioClip[] BGM;
	public AudioClip[] SE;
	public AudioClip[] Voice;

	public SoundVolume volume = new SoundVolume ();

	private SOUND_BGM playingId = SOUND_BGM.NONE;
	private bool muteChangeBGM;

	public static SoundManager Instance{
		get{
			if(instance == null){
				instance = (SoundManager)FindObjectOfType(typeof(SoundManager));
				if(instance == null){
					Debug.LogError("SoundManager Instance Error");
				}
			}
			return instance;
		}
	}
	
	void Awake () {
		BGMsource = gameObject.AddComponent<AudioSource>();
		BGMsource.loop = true;
		for ( int i = 0; i < SEsources.Length; i++){

			SEsources[i] = gameObject.AddComponent<AudioSource>();
		}
		for ( int i = 0; i < VoiceSources.Length; i++){

			VoiceSources[i] = gameObject.AddComponent<AudioSource>();
		}
	}

	void Start () {
		// One stored setting, defaulting to on, drives all three mute flags.
		bool bgm_onoff = PlayerPrefControl.getBool(PLAYERDATA.BGM, true);
		volume.BGMMute = !bgm_onoff;
		volume.SEMute = !bgm_onoff;
		volume.VCMute = !bgm_onoff;
	}
	
	void Update () {
		BGMsource.mute = volume.BGMMute;
		if (muteChangeBGM) {
			if ( volume.BGMMute ){
				StopBGM();
			}else{
				PlayBGM(playingId, true);
			}
			muteChangeBGM = false;
		}
		foreach ( AudioSource source in SEsources){
			source.mute = volume.SEMute;
		}
		foreach ( AudioSource source in VoiceSources){
			source.mute = volume.VCMute;
		}

		BGMsource.volume = volume.BGM;
		foreach ( AudioSource source in SEsources){
			source.volume = volume.SE;
		}
		foreach ( AudioSource source in VoiceSources){
			source.volume = volume.Voice;
		}
	}

	public void PlayBGM (SOUND_BGM bgm_no, bool priority = false) {
		int no = (int)bgm_no;
		// An index outside BGM stops music only when it is NONE. Unless priority is set, asking
		// for the clip already loaded does nothing. When muted, the clip is still loaded and
		// remembered but not started.
		if ( no < 0 || BGM.Length <= no) {
			if ( bgm_no == SOUND_BGM.NONE ){
				StopBGM();
			}
			return;
		}
		if ( !priority && BGMsource.clip == BGM[no]){
			return;
		}
		playingId = (SOUND_BGM)no;
		BGMsource.Stop();
		BGMsource.clip = BGM[no];
		if ( volume.BGMMute ) {
			return;
		}
		BGMsource.Play();
	}

	public void MuteBGM (bool mute) {
		volume.BGMMute = mute;
		muteChangeBGM = true;
	}

	public void StopBGM () {

		BGMsource.Stop();
		BGMsource.clip = null;
	}

	public bool CheckSameBGM (SOUND_BGM bgm_no) {
		bool same = false;
		
		int no = (int)bgm_no;
		// Any index outside BGM returns false.
		if ( no < 0 || BGM.Length <= no) {
		} else if(BGMsource.clip == BGM[no]){
			same = true;
		}
		return same;
	
	}
	
	public void PlaySE (SOUND_SE se_no) {
		int no = (int)se_no;
		if (no < 0 || SE.Length <= no) {
			if ( se_no == SOUND_SE.NONE ){
				StopSE();
			}
			return;
		}
		// Uses the first idle source, and if all 16 are busy the effect is dropped. When muted,
		// the clip is loaded but not played.
		foreach ( AudioSource source in SEsources){
			if ( source.isPlaying ){
				continue;
			}
			source.clip = SE[no];
			if ( volume.SEMute ){
				return;
			}
			source.Play();
			return;
		}

	}
	
	public void MuteSE (bool mute) {
		volume.SEMute = mute;
	}

	public void StopSE () {
		foreach ( AudioSource source in SEsources){
			source.Stop ();
			source.clip = null;
		}
	}

	public void PlayVoice (SOUND_VOICE vc_no) {
		int no = (int)vc_no;
		if ( no < 0 || Voice.Length <= no) {
			if ( vc_no == SOUND_VOICE.NONE ){
				StopVoice();
			}
			return;
		}
		// Same slot search as PlaySE, over the voice sources.
		foreach ( AudioSource source in VoiceSources){
			if ( source.isPlaying ){
				continue;
			}
			source.clip = Voice[no];
			if ( volume.VCMute ){
				return;
			}
			source.Play();
			return;
		}
		
	}
	
	public void MuteVoice (bool mute) {
		volume.VCMute = mute;
	}
	
	public void StopVoice () {
		foreach ( AudioSource source in VoiceSources ){
			source.Stop();
			source.clip = null;
		}
	}
}
