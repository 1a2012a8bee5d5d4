/*
 * Plays sound effects and looping background music from a catalog of sound names, and keeps a
 * cache of loaded clips keyed by sound name. InitFileInfo fills two maps from the catalog: name to
 * source file, and UI url to name. Every play request resolves a name through GetAudioAsset, which
 * loads the clip once and caches it. PlaySound or GetSound then attaches an AudioSession child to
 * that asset, using the stored per-type volume and mute settings. Setting changes are pushed to
 * existing effect sessions or to the current music session, and LateUpdate disposes cached assets
 * whose expire time has passed.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using ETModel;
using UnityEngine;
using FairyGUI;

namespace ETModel
{
    public class AudioComponent : Component
    {
        ///////音效相关
        public const string SoundInfoAssetBundleName = "soundinfo.unity3d";
        public const string SoundInfoFileDir = "Assets/Res/SoundInfo.txt";
        /// <summary>
        /// Set by Awake, so it is null until the component has been awakened.
        /// </summary>
        public static AudioComponent inst { get; private set; }

        public const string SoundPath = "Assets/Res/FUI/ETSound";
        public const string SoundPaket = "ETSound";

        //////////////////////////
        //音效资源 runtime
        private Dictionary<string, AudioAsset> dictAudioAssets = new Dictionary<string, AudioAsset>();
        //待删列表 runtime
        private List<string> waitingDelAsset = new List<string>();

        //sound->source 
        private readonly Dictionary<string, string> dictSoundInfo = new Dictionary<string, string>();

        //url->sound
        private readonly Dictionary<string, string> dictSoundNameByUrl = new Dictionary<string, string>();

 

        public void Awake()
        {
            // Publishes this instance as the shared access point and resets all settings to full
            // volume and unmuted.
            inst = this;

            //runtime
            this.effectVolume = 1;
            this.musicVolume = 1;
            this.effectMute = false;
            this.musicMute = false;
            this.bgMusicAudioSession = null;

            //音效序列用
            seqSoundInstance.Clear();
        }

        public async ETTask InitFileInfo()
        {
            // Yields once so the loading below runs after the caller has resumed.
            await Task.Yield();
            ResourcesComponent.inst.LoadBundle(SoundInfoAssetBundleName);
            string soundInfoText = (ResourcesComponent.inst.GetAsset(SoundInfoAssetBundleName, "SoundInfo") as TextAsset).text;
            string[] infoList = soundInfoText.Split('\n');

            foreach (string info in infoList)
            {
                if (info == "")
                    continue;
                // Each non-empty line needs at least three comma-separated fields, otherwise
                // indexing kv[2] throws. A repeated name or url overwrites the earlier entry.
                string[] kv = info.Split(',');
                this.dictSoundInfo[kv[0]] = kv[1];
                this.dictSoundNameByUrl[kv[2]] = kv[0];
            }
            // The bundle is only needed while parsing, so it is unloaded once both maps are
            // filled.
            ResourcesComponent.inst.UnloadBundle(SoundInfoAssetBundleName);
        }


        public void Destroy()
        {
            foreach (AudioAsset audioAsset in this.dictAudioAssets.Values) {
                // Disposes every cached asset. Its sessions are its children, so they go with it.
                audioAsset.Dispose();
            }
            this.dictAudioAssets.Clear();
        }

        
        public void LateUpdate() 
        {
            // An ExpireTime of 0 means "keep". Any other value is a timestamp after which the
            // asset is unloaded.
            long now = TimeHelper.Now;
            foreach (var kv in this.dictAudioAssets) {
                AudioAsset audioAsset = kv.Value;
                if (audioAsset.ExpireTime == 0) {
                    continue;
                }
                if (now < audioAsset.ExpireTime) {
                    continue;
                }

                this.waitingDelAsset.Add(kv.Key);
            }

            // Removal is done in a second pass because a dictionary cannot be modified while it is
            // being enumerated.
            foreach (string key in this.waitingDelAsset) {
                if (!this.dictAudioAssets.TryGetValue(key, out AudioAsset audioAsset)) {
                    continue;
                }
                audioAsset.Dispose();
                this.dictAudioAssets.Remove(key);
            }
            this.waitingDelAsset.Clear();
        }

      

        /// <summary>
        /// 可以通过FGUI引用的Url反查声音名
        /// </summary>
        /// <param name="url">FGUI中音效的url如 ui://ETSound/ikfrte</param>
        /// <returns></returns>
        public string GetSoundFileNameByUrl(string url)
        {
            if (this.dictSoundNameByUrl.TryGetValue(url, out string value))
                return value;
            // An unknown url yields the empty string rather than null.
            return "";
        }
        /// <summary>
        /// 播放音效
        /// </summary>
        /// <param name="name">音效名</param>
        /// <param name="volume">调用时音量</param>
        /// <param name="loop">是否循环</param>
        /// <param name="cb">结束时调用</param>
        /// <returns></returns>
        public long PlayEffect(string name, float volume = 1f, bool loop = false, Action cb = null)
        {
            AudioSession s = this.PlaySound(SoundType.Effect, name, volume, loop, cb);
            // 0 signals that the name was not in the catalog or the clip failed to load.
            // PlayEffectAsync relies on this value.
            return s != null ? s.InstanceId : 0L;
        }
        /// <summary>
        /// 通过url 查音效播放
        /// </summary>
        /// <param name="url"></param>
        /// <param name="volume"></param>
        /// <param name="loop"></param>
        /// <param name="cb"></param>
        /// <returns></returns>
        public long PlayEffectByurl(string url, float volume = 1f, bool loop = false, Action cb = null)
        {
            string name;
            // The url is mapped to a sound name first. An unknown url plays nothing and returns 0.
            if (this.dictSoundNameByUrl.TryGetValue(url, out name))
            {
                AudioSession s = this.PlaySound(SoundType.Effect, name, volume, loop, cb);
                return s != null ? s.InstanceId : 0L;
            }
            return 0L;
        }
        public async ETTask PlayEffectSeq(string[] sounds, float volume = 1f)
        {
            // The fresh id registers the sequence in seqSoundInstance. If StopAllEffect clears
            // that set, the loop ends before the next sound starts.
            var instanceId = IdGenerater.GenerateInstanceId();
            this.seqSoundInstance.Add(instanceId);
            for (int i = 0; i < sounds.Length; i++)
            {
                // Empty entries are skipped. For example, "a##b" split on '#' gives "a", "", "b",
                // and only "a" and "b" are played.
                if (sounds[i] == "")
                    continue;
                if (!this.seqSoundInstance.Contains(instanceId))
                    break;
                // Each sound is awaited to completion, so the sounds play one after another and
                // never overlap.
                await this.PlayEffectAsync(sounds[i], volume);
            }
                

            this.seqSoundInstance.Remove(instanceId);
        }
        /// <summary>
        /// Entries in the string are separated by '#'.
        /// </summary>
        public async ETTask PlayEffectSeq(string strContent, float volume = 1f)
        {
            
            string[] sounds = strContent.Split('#');
            await this.PlayEffectSeq(sounds, volume);
        }
        public async ETTask PlayEffectSeq(List<string> sounds, float volume = 1f)
        {
            await this.PlayEffectSeq(sounds.ToArray(), volume);
        }
        public async ETTask PlayEffectSeq(Google.Protobuf.Collections.RepeatedField<string> sounds, float volume = 1f)
        {
            await this.PlayEffectSeq(sounds.ToArray(), volume);
        }

        public void StopSound(long instanceId)
        {
            // If the id does not resolve to an AudioSession, the cast gives null and nothing is
            // stopped.
            AudioSession s = Game.EventSystem.Get(instanceId) as AudioSession;
            s?.Stop();
        }
        public void StopAllEffect()
        {
            // Clearing the sequence ids first stops every running PlayEffectSeq loop at its next
            // step. Music sessions are not touched.
            this.seqSoundInstance.Clear();
            foreach (AudioAsset audioAsset in this.dictAudioAssets.Values)
            {
                if (audioAsset.Type == SoundType.Effect)
                {
                    foreach (AudioSession s in audioAsset.DicAudioSessions.Values)
                    {
                        s.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// 播放一次音效 等待完毕
        /// </summary>
        /// <param name="name"></param>
        /// <param name="volume"></param>
        /// <returns></returns>
        public ETTask PlayEffectAsync(string name, float volume = 1f)
        {
            var tcs = new ETTaskCompletionSource();
            // The lambda becomes the session's end callback and completes the task when
            // AudioSession.DoEndAction runs. A 0 result means nothing was started, so the task
            // completes at once and awaiting it cannot hang.
            if (this.PlayEffect(name, volume, false, () => { tcs.SetResult(); }) == 0L)
            {
                tcs.SetResult();
            }
            return tcs.Task;
        }
        #region BGM
        private AudioSession bgMusicAudioSession;
        public string BgmName {
            // Reads the name of the current music session, or null while no music plays.
            get { return bgMusicAudioSession?.Name; }
        }
        /// <summary>
        /// 播放音乐 只加载一次
        /// </summary>
        /// <param name="name"></param>
        /// <param name="volume"></param>
        public void PlayBgMusic(string name, float volume = 1f)
        {
            if (this.bgMusicAudioSession != null)
            {
                // Asking for the music that is already current returns early, so the track does
                // not restart.
                if (this.bgMusicAudioSession.Name == name)
                    return;
                this.bgMusicAudioSession.Stop();
                this.bgMusicAudioSession = null;
            }
            // Music always loops. If loading fails, the field is left null.
            this.bgMusicAudioSession = this.PlaySound(SoundType.Music, name, volume, true);
        }
        /// <summary>
        /// 暂停音乐
        /// </summary>
        public void StopBgMusic()
        {
            if (this.bgMusicAudioSession == null)
                return;
            this.bgMusicAudioSession.Stop();
            this.bgMusicAudioSession = null;
        }
        #endregion

        #region 音量 音效设置相关

        private float effectVolume;
        private float musicVolume;

        private bool effectMute;
        private bool musicMute;

        public void SetEffectVolume(float volume)
        {
            // Changes smaller than 0.0001 are ignored, so no session is touched.
            if (Math.Abs(this.effectVolume - volume) < 0.0001)
            {
                return;
            }
            this.effectVolume = volume;

            // 同步所有音效
            foreach (AudioAsset audioAsset in this.dictAudioAssets.Values)
            {
                if (audioAsset.Type == SoundType.Effect)
                {
                    foreach (AudioSession s in audioAsset.DicAudioSessions.Values)
                    {
                        // Only the setting factor changes. Each session keeps its own per-call
                        // volume, so its final volume is the new setting times that value.
                        s.SetSettingVolume(this.effectVolume);
                    }
                }
            }
            // Also applies the effect volume to FairyGUI's stage sound volume, which covers sounds
            // played through the UI.
            FairyGUI.Stage.inst.soundVolume = volume;
        }

        public float GetEffectVolume() => this.effectVolume;


        public void SetBgMusicVolume(float volume)
        {
            if (Math.Abs(this.musicVolume - volume) < 0.0001)
            {
                return;
            }
            // The value is stored even when no music is playing. PlaySound picks it up through
            // GetSoundSettingVolume for the next track.
            this.musicVolume = volume;
            if (this.bgMusicAudioSession == null)
            {
                return;
            }
            this.bgMusicAudioSession.SetSettingVolume(this.musicVolume);
        }
        public float GetBgMusicVolume() => this.musicVolume;


        public void SetEffectMute(bool value) {
            if (this.effectMute == value)
            {
                return;
            }
            this.effectMute = value;

            // 同步所有音效静音设置
            foreach (AudioAsset audioAsset in this.dictAudioAssets.Values)
            {
                if (audioAsset.Type == SoundType.Effect)
                {
                    foreach (AudioSession s in audioAsset.DicAudioSessions.Values)
                    {
                        // Sessions created later get the mute state from GetSoundMute.
                        s.SetMute(value);
                    }
                }
            }
        }

        public bool GetEffectMute() => this.effectMute;


        public void SetBgMusicMute(bool value)
        {
            if (this.musicMute == value)
            {
                return;
            }
            // Like the volume, the flag is kept for the next track when no music session exists.
            this.musicMute = value;

            if (this.bgMusicAudioSession == null)
            {
                return;
            }
            this.bgMusicAudioSession.SetMute(value);
        }
        public bool GetBgMusicMute() => this.musicMute;


        #endregion


        



        /// <summary>
        /// Returns the name of every cached effect asset, whether or not one of its sessions is
        /// still sounding.
        /// </summary>
        public List<string> GetCurPlayingSound()
        {
            List<string> l = new List<string>();
            foreach (var kv in this.dictAudioAssets)
            {
                if (kv.Value.Type == SoundType.Effect)
                    l.Add(kv.Key);
            }
            return l; 
        }
        //////////////////////////////
        /// <summary>
        /// FGUI声音播放
        /// </summary>
        private AudioSession PlaySound(SoundType type, string name, float volume, bool loop, Action cb = null)
        {
            AudioAsset audioAsset = this.GetAudioAsset(type, name);
            if (audioAsset == null)
            {
                return null;
            }
            // Resetting ExpireTime keeps LateUpdate from unloading a clip that is in use again.
            audioAsset.ExpireTime = 0;

            // The session is a child of the asset, so disposing the asset in LateUpdate or Destroy
            // also removes its sessions.
            AudioSession audioSession = ComponentFactory.CreateWithParent<AudioSession>(audioAsset, true);
            audioSession.Name = name;
            audioSession.Source.clip = audioAsset.Clip;
            // The final volume is setting volume times call volume. For example, an effect setting
            // of 0.5 with a call volume of 0.8 plays at 0.4.
            audioSession.InitVolume(this.GetSoundSettingVolume(type), volume);
            audioSession.SetMute(GetSoundMute(type));
            audioSession.Play(loop, cb);

            audioAsset.AddAudioSession(audioSession);
            return audioSession;
        }
        /// <summary>
        /// 创建AudioSession并暂停
        /// </summary>
        public AudioSession GetSound(SoundType type, string name, float volume)
        {
            AudioAsset audioAsset = this.GetAudioAsset(type, name);
            if (audioAsset == null)
            {
                return null;
            }
            audioAsset.ExpireTime = 0;

            AudioSession audioSession = ComponentFactory.CreateWithParent<AudioSession>(audioAsset, true);
            audioSession.Name = name;
            audioSession.Source.clip = audioAsset.Clip;
            audioSession.InitVolume(this.GetSoundSettingVolume(type), volume);
            audioSession.SetMute(GetSoundMute(type));
            audioSession.Pause();

            audioAsset.AddAudioSession(audioSession);
            return audioSession;
        }
        /// <summary>
        /// 暂存 音乐等级 音量
        /// </summary>
        private float GetSoundSettingVolume(SoundType type)
        {
            // Any type other than Music or Effect falls through to 0, which makes the session
            // silent.
            var v = 0.0f;
            switch (type) {
                case SoundType.Music:
                    v = this.musicVolume;
                    break;
                case SoundType.Effect:
                    v = this.effectVolume;
                    break;
            }
            return v;
        }
        /// <summary>
        /// 暂存 音乐、音效静音
        /// </summary>
        private bool GetSoundMute(SoundType type) {
            switch (type) {
            case SoundType.Music:
                return this.musicMute;
            case SoundType.Effect:
                return this.effectMute;
            }
            // Any type other than Music or Effect is never muted.
            return false;
        }

        /// <summary>
        /// 通过AssetBundle名  加载AudioAsset  会被缓存
        /// </summary>
        private AudioAsset GetAudioAsset(SoundType type, string assetName)
        {
            
            // A cache hit returns the asset with the type it was first loaded with, even if this
            // call passes another type.
            if (this.dictAudioAssets.TryGetValue(assetName, out AudioAsset audioAsset))
            {
                return audioAsset;
            }

            string soundFile;
            // A name missing from the catalog returns null without logging.
            if (!this.dictSoundInfo.TryGetValue(assetName, out soundFile))
                return null;
            
            audioAsset = ComponentFactory.Create<AudioAsset>(true);
            audioAsset.Type = type;

            // The bundle name is "fui_" plus the source file name, converted by StringToAB and
            // lowercased. The clip inside the bundle is looked up by the source file name.
            string assetBundleName = AssetBundleHelper.StringToAB("fui_" + soundFile).ToLower();
            ResourcesComponent.inst.LoadOneBundle(assetBundleName);
           
            AudioClip clip = ResourcesComponent.inst.GetAsset(assetBundleName, soundFile) as AudioClip;
            if (clip == null)
            {
                // A failed load disposes the new asset and does not cache it, so the next request
                // tries loading again.
                audioAsset.Dispose();
                Log.Error($"Load Sound Assest <color='RED'>{assetName}</color> failure.");
                return null;
            }
            audioAsset.Clip = clip;
            audioAsset.AssetBundleName = assetBundleName;

            this.dictAudioAssets.Add(assetName, audioAsset);
            return audioAsset;
        }

        /// <summary>
        /// Ids of PlayEffectSeq calls that are still running. Removing an id ends its sequence
        /// after the current sound.
        /// </summary>
        private HashSet<long> seqSoundInstance = new HashSet<long>(); 
    }
}
