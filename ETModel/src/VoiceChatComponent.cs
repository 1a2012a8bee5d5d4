/*
 * Gives the game one voice component that forwards voice chat rooms, recording, playback, file
 * upload and download, and speech-to-text to a VoiceChatGME instance held behind
 * VoiceChatInterface. It must be added with one object argument: the plain awake system throws,
 * while the one-argument system passes the argument to Init. The update system forwards every
 * frame to the backend, and Dispose disposes the backend before the component. In editor mode the
 * three room calls return a completed true without reaching the backend; all other calls always go
 * through to it.
 */
using System;

namespace ETModel
{
    public class VoiceChatComponentSystem : AwakeSystem<VoiceChatComponent>
    {
        public override void Awake(VoiceChatComponent self)
        {
            // Throwing here stops the component from existing without Init having run.
            throw new Exception("please use addComponent<VoiceChatComponent, object>");
        }
    }

    public class VoiceChatComponentSystemParam1 : AwakeSystem<VoiceChatComponent, object>
    {
        public override void Awake(VoiceChatComponent self, object arg)
        {
            self.Init(arg);
        }
    }


    public class VoiceChatComponentUpdate : UpdateSystem<VoiceChatComponent>
    {
        public override void Update(VoiceChatComponent self)
        {
            self.Update();
        }
    }

    /// <summary>
    /// 语音管理组件
    /// </summary>
    public class VoiceChatComponent : Component
    {
        /// <summary>
        /// Created along with the component, before Init passes it the awake argument; every member
        /// below reads from it or forwards to it.
        /// </summary>
        VoiceChatInterface vci = new VoiceChatGME();

        public enum VoiceTypes
        {
            /// <summary>
            /// The numbers are set explicitly, and the enum goes to the backend in SetVoiceType and
            /// PlayRecordedFile, so keep each number when adding or reordering names.
            /// </summary>
            OriginalSound = 0,
            Lolita = 1,
            Uncle = 2,
            Intangible = 3,
            DeadFatboy = 4,
            HeavyMental = 5,
            Dialect = 6,
            Influenza = 7,
            CagedAnimal = 8,
            HeavyMachine = 9,
            StrongCurrent = 10,
            KinderGarten = 11,
            Huang = 12,
        }

        // 本地语音开关设置区
        //------------设置音频采集设备----------- 
        public bool EnableAudioCaptureDevice
        {
            // These four switches read and write the backend directly, with no copy kept here, so
            // reads always show the backend's state.
            get { return vci.EnableAudioCaptureDevice; }
            set { vci.EnableAudioCaptureDevice = value; }
        }

        //------------音频上行发送开关----------- 
        public bool EnableAudioSend
        {
            get { return vci.EnableAudioSend; }
            set { vci.EnableAudioSend = value; }
        }

        //------------设置音频播放设备----------- 
        public bool EnableAudioPlayDevice
        {
            get { return vci.EnableAudioPlayDevice; }
            set { vci.EnableAudioPlayDevice = value; }
        }

        //------------音频下行接收开关----------- 
        public bool EnableAudioRecv
        {
            get { return vci.EnableAudioRecv; }
            set { vci.EnableAudioRecv = value; }
        }


        public bool RoomEntered
        {
            // Read from the backend, so an editor-mode EnterRoom, which skips the backend, leaves
            // this value unchanged.
            get { return vci.RoomEntered; }
        }

        public string RoomId
        {
            get { return vci.RoomId; }
        }

        /// <summary>
        ///调节麦克风采集音量，音量范围0 ~ 100 
        /// </summary>
        public int MicVolume
        {
            // No range check is made here; the value reaches the backend exactly as given.
            get { return vci.MicVolume; }
            set { vci.MicVolume = value; }
        }

        /// <summary>
        ///调节扬声器播放音量，音量范围0 ~ 100
        /// </summary>
        public int SpeakerVolume
        {
            get { return vci.SpeakerVolume; }
            set { vci.SpeakerVolume = value; }
        }

        #region 生命周期

        public void Init(params object[] args)
        {
            // Called from the one-argument awake system with a value of static type object, so
            // args arrives as a one-element array holding it.
            vci.Init(args);
        }

        public void Update()
        {
            // Runs once per frame through VoiceChatComponentUpdate.
            vci.Update();
        }

        public override void Dispose()
        {
            vci.Dispose();
            base.Dispose();
        }

        #endregion


        #region GME接口

        /// <summary>
        /// 进入语音房间
        /// </summary>
        /// <param name="roomId">房间号</param>
        /// <returns>0-成功</returns>
        public ETTask<bool> EnterRoom(string roomId)
        {
            if (Define.IsEditorMode)
            {
                // Editor mode reports success at once and never contacts the backend, so
                // RoomEntered and RoomId stay as they were.
                return ETTask.FromResult(true);
            }

            return vci.EnterRoom(roomId);
        }


        /// <summary>
        /// 退出当前语音房间，结果通过OnExitRoomComplete回调通知上层
        /// </summary>
        public ETTask<bool> ExitRoom()
        {
            if (Define.IsEditorMode)
            {
                return ETTask.FromResult(true);
            }

            return vci.ExitRoom();
        }

        /// <summary>
        /// 切换房间
        /// </summary>
        /// <param name="roomId"></param>
        public ETTask<bool> SwitchRoom(string roomId)
        {
            if (Define.IsEditorMode)
            {
                return ETTask.FromResult(true);
            }

            return vci.SwitchRoom(roomId);
        }

        public void SetVoiceType(VoiceTypes type)
        {
            vci.SetVoiceType(type);
        }

        public int PttMicVolume
        {
            // The Ptt volumes are backend settings separate from MicVolume and SpeakerVolume, and
            // they pass through unchanged.
            get { return vci.PttMicVolume; }
            set { vci.PttMicVolume = value; }
        }

        public int PttSpeakerVolume
        {
            get { return vci.PttSpeakerVolume; }
            set { vci.PttSpeakerVolume = value; }
        }

        /// <summary>
        ///设置录音的最大时长
        /// </summary>
        /// <param name="msTime">录音的最大时长</param>
        public int SetMaxMessageLength(int msTime)
        {
            // Passes msTime through as given and returns the backend's status code.
            return vci.SetMaxMessageLength(msTime);
        }

        /// <summary>
        /// 暂停录音
        /// </summary>
        public int PauseRecording()
        {
            return vci.PauseRecording();
        }

        /// <summary>
        /// 恢复录音
        /// </summary>
        public int ResumeRecording()
        {
            return vci.ResumeRecording();
        }

        public int GetPttMicLevel()
        {
            return vci.GetPttMicLevel();
        }

        public int StopPlayFile()
        {
            return vci.StopPlayFile();
        }

        public int GetFileSize(string filePath)
        {
            return vci.GetFileSize(filePath);
        }

        public int GetVoiceFileDuration(string filePath)
        {
            return vci.GetVoiceFileDuration(filePath);
        }

        /// <summary>
        /// 上传录音文件，通过回调通知是否成功
        /// </summary>
        /// <param name="filePath">录音文件的全路径</param>
        public ETTask<RecordFileWithId> UploadRecordedFile(string filePath)
        {
            // The task completes with the backend's RecordFileWithId result; no editor-mode
            // shortcut applies here or to any other recording call.
            return vci.UploadRecordedFile(filePath);
        }

        /// <summary>
        /// 下载录音文件，通过回调通知是否成功
        /// </summary>
        /// <param name="fileID">录音文件的全路径</param>
        /// <param name="downloadFilePath">将下载下来的文件保存为该临时文件 </param>
        public ETTask<RecordFileWithId> DownloadRecordedFile(string fileID, string downloadFilePath)
        {
            return vci.DownloadRecordedFile(fileID, downloadFilePath);
        }


        /// <summary>
        /// 语音转文本
        /// </summary>
        /// <param name="fileID">录音文件的全路径</param>
        /// <param name="speechLanguage">语音识别参数  如果speechLanguage传空表示使用AppID配置的默认参数; 语言：17 - 支持所有语种自动识别（多语种场景为十秒内获取第一句做语种识别，所以播放语音需要先发空白语音）、 1 - 粤语、 0 - 普通话</param>
        /// <param name="translatelanguage">翻译语种 {"cn": 简体中文", "en": "英语", "jp": "日语", "kr": "韩语", "pt": "葡萄牙语",  "vi": "越南语", "id": "印尼语","th": "泰语", "ms": "马来语", "ar": "阿拉伯语"，"sz":"德语", "fr":"法语""es":"西班牙语} </param>
        public ETTask<RecordText> SpeechToText(string fileID, string speechLanguage = "", string translatelanguage = "")
        {
            // Both language arguments default to empty strings and reach the backend unchanged.
            return vci.SpeechToText(fileID, speechLanguage, translatelanguage);
        }


        /// <summary>
        /// 停止录音
        /// </summary>
        public async ETTask<RecordFile> StopRecording()
        {
            // Awaits the backend task and returns its RecordFile result unchanged.
            return await vci.StopRecording();
        }

        public void CancelRecording()
        {
            // Returns nothing, unlike StopRecording, so no file result comes back from this call.
            vci.CancelRecording();
        }

        /// <summary>
        /// 播放录音文件
        /// </summary>
        /// <param name="filePath">文件全路径</param>
        /// <param name="voiceType">变声还原类型</param>
        public async ETTask<int> PlayRecordedFile(string filePath, VoiceTypes voiceType = VoiceTypes.OriginalSound)
        {
            // Defaults to OriginalSound; the backend's result code is returned unchanged.
            return await vci.PlayRecordedFile(filePath, voiceType);
        }


        /// <summary>
        /// 开始语音识别
        /// 开启语音转文字并上传录音文件到后台
        /// 文件存储路径使用系统默认地址： Windows：\AppData\Roaming\GTest, Mac：/Library/Preferences/GTest, IOS：/Library/caches/GTest, Android：/sdcard/Android/data/[应用包名]/files/GTest
        /// 默认生成“Test.tempfile”和“Test.silk”，其中tempfile为原始录音文件，silk是tempfile编码后的压缩silk文件，注意：SDK提供一个工具可以播放silk文件！
        /// </summary>
        /// <param name="fileDir">录音文件根路径</param>
        /// 请确保传入目录存在，否则会录不到音
        public int StartRecordingWithStreamingRecognition(string fileDir)
        {
            // This overload passes only the directory; the next one also passes the speech and
            // translation languages.
            return vci.StartRecordingWithStreamingRecognition(fileDir);
        }

        public int StartRecordingWithStreamingRecognition(string filePath, string speechLanguage,
            string translateLanguage)
        {
            return vci.StartRecordingWithStreamingRecognition(filePath, speechLanguage, translateLanguage);
        }

        /// <summary>
        /// 开始录音
        /// 文件存储路径使用系统默认地址： Windows：\AppData\Roaming\GTest, Mac：/Library/Preferences/GTest, IOS：/Library/caches/GTest,
        /// Android：/sdcard/Android/data/[应用包名]/files/GTest
        /// /// Windows，Mac，Android，IOS上请保证该目录存在，否则会录不到音
        /// </summary>
        /// <param name="fileDir">录音文件根路径</param>
        public int StartRecording(string fileDir)
        {
            return vci.StartRecording(fileDir);
        }

        #endregion
    }
}
