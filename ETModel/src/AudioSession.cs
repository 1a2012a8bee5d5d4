/*
 * Wraps one AudioSource added to the owning GameObject when the session awakes and destroyed with
 * the session. The two systems forward the framework's awake and destroy events to it. The output
 * volume is always the per-call volume times the setting volume, and mute goes straight to the
 * source. Play stores an end callback that runs only when DoEndAction is called. Every operation
 * on the source does nothing once the source is gone.
 */
using System;
using UnityEngine;
using FairyGUI;

namespace ETModel
{
    public class AudioSessionAwakeSystem : AwakeSystem<AudioSession>
    {
        public override void Awake(AudioSession self)
        {
            self.Awake();
        }
    }
    public class AudioSessionDestroySystem : DestroySystem<AudioSession>
    {
        public override void Destroy(AudioSession self)
        {
            self.Destroy();
        }
    }

    public class AudioSession : Component
    {
        public string Name;
        public AudioSource Source;
        private Action PlayEndCallBack;

        public void Awake()
        {
            // The AudioSource is added on the component's GameObject, and the Name and both volume
            // factors are reset.
            this.Source = GameObject.AddComponent<AudioSource>();
            this.PlayEndCallBack = null;
            // 声音暂存变量初始化
            this.Name = "";
            this.SelfVolume = 1f;
            this.SettingVolume = 1f;
        }

        public void Destroy()
        {
            if (this.Source != null)
            {
                UnityEngine.Object.Destroy(this.Source);
                // Nulling the field makes every later call on this session return early instead of
                // touching a destroyed source.
                this.Source = null;
            }

        }

        public bool IsValid()
        { // 无效（被回收） 说明也不是循环播放 直接返回
            if (this.Source == null)
                return false;
            // A paused session still counts as valid even though the source is not playing. A
            // stopped or finished one does not.
            return this.Source.isPlaying || this.IsPause;
        }
        /// <summary>
        /// 播放  ago 播放完毕之前 完毕之后
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="cb"></param>
        public void Play(bool loop, Action cb= null)
        {
            if (this.Source == null)
                return;

            // Each Play replaces the previous end callback.
            this.PlayEndCallBack = cb;
            this.Source.loop = loop;
            this.Source.Play();
            
        }
        public bool IsPause { get; protected set; }
        public void Pause()
        {
            // The flag is set before the null check, so it records the request even when there is
            // no source.
            this.IsPause = true;
            if (this.Source == null)
                return;
            this.Source.Pause();
        }
        public void UnPause()
        {
            this.IsPause = false;
            if (this.Source == null)
                return;
                this.Source.UnPause();
        }
        public void Stop()
        {
            this.IsPause = false;
            if (this.Source == null)
                return;
            this.Source.Stop();
        }

        
        public void InitVolume(float settingVolume, float selfVolume)
        {
            this.SettingVolume = settingVolume;
            this.SelfVolume = selfVolume;

            // Both factors are set before applying, so the source sees a single combined volume.
            ApplyVolume();
        }

        private float SelfVolume;
        private float SettingVolume;
        public void SetSelfVolume(float volume)
        {
            // Changes smaller than 0.0001 are ignored, so the volume is not reapplied.
            if (Math.Abs(this.SelfVolume - volume) < 0.0001)
            {
                return;
            }
            this.SelfVolume = volume;
            ApplyVolume();
        }
        public void SetSettingVolume(float volume)
        {
            if (Math.Abs(this.SettingVolume - volume) < 0.0001)
            {
                return;
            }
            this.SettingVolume = volume;
            ApplyVolume();
        }


        public void SetMute(bool value)
        {
            if (this.Source == null)
                return;
            this.Source.mute = value;
        }
        private void ApplyVolume()
        {
            if (this.Source == null)
                return;
            // For example, a self volume of 0.5 times a setting volume of 0.8 gives 0.4.
            this.Source.volume = this.SelfVolume * this.SettingVolume;
        }

        public void DoEndAction() {           
            // Runs the callback given to the last Play, if there is one. Does nothing when Play
            // was given no callback.
            this.PlayEndCallBack?.Invoke();
        }

    }
}
