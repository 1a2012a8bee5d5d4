/*
 * Wraps the GME SDK singleton behind VoiceChatInterface so callers can await room changes and
 * voice-message work. Each request is started synchronously on the SDK. If the SDK accepts it, the
 * class stores a pending completion and returns that completion's task. Enter, exit, switch,
 * stop-recording and playback each use a single field; upload, download and speech-to-text use a
 * dictionary entry keyed by path or file id. SDK events subscribed in Init find the pending entry,
 * clear it and set the result. Init must run first, Update must keep polling so those events
 * arrive, and Dispose fails every pending request with -1 before unsubscribing and shutting the
 * SDK down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GME;
using static GME.QAVError;

namespace ETModel
{
    /// <summary>
    /// 语音使用腾讯GME SDK
    /// </summary>
    public class VoiceChatGME : VoiceChatInterface
    {
        /// <summary>
        /// Passed as a string to the SDK's Init, but parsed with int.Parse for every auth buffer.
        /// It must therefore be a decimal that fits in an int, or EnterRoom, SwitchRoom and
        /// ApplyPTTAuthbuffer throw FormatException or OverflowException.
        /// </summary>
        private const string AppID = "0000000000"; // 应用ID
        /// <summary>
        /// The shown code passes this only to QAVAuthBuffer.GenAuthBuffer, together with AppID, the
        /// room id (or null) and the decimal userId.
        /// </summary>
        private const string AuthKey = "YOUR_GME_AUTH_KEY"; // 授权加密Key
        /// <summary>
        /// OnRoomEvent treats an event whose type equals this value as the end of a SwitchRoom
        /// request, and forwards that event's subType as the error code.
        /// </summary>
        private const int ChangeRoomEventType = 13; // 切换房间事件
        /// <summary>
        /// Taken from the first Init argument and turned into a decimal string for both the SDK
        /// identity and each auth buffer; Dispose resets it to 0.
        /// </summary>
        private uint userId;
        /// <summary>
        /// Non-null only while an accepted EnterRoom waits for OnEnterRoomComplete, so a second
        /// EnterRoom in that window returns false at once. The four fields below follow the same
        /// one-pending-request rule, each with its own method and completion handler.
        /// </summary>
        private ETTaskCompletionSource<bool> tcsEnter;
        private ETTaskCompletionSource<bool> tcsExit;
        private ETTaskCompletionSource<bool> tcsSwitch;
        /// <summary>
        /// Waiting StopRecording result; OnRecordFileComplete or CancelRecording completes and
        /// clears it.
        /// </summary>
        private ETTaskCompletionSource<RecordFile> tcsRecord;
        /// <summary>
        /// Waiting PlayRecordedFile result, completed with the SDK's play code by
        /// OnPlayFileComplete.
        /// </summary>
        private ETTaskCompletionSource<int> tcsPlayRecord;

        /// <summary>
        /// Keyed by local file path, because OnUploadFileComplete is matched on its filepath
        /// argument. Each value completes one awaiting UploadRecordedFile with (code, path, file
        /// id), and an entry exists only while that upload is pending.
        /// </summary>
        private readonly Dictionary<string, Action<int, string, string>> uploadCallBack =
            new Dictionary<string, Action<int, string, string>>(); // 文件路径，文件id
        
        /// <summary>
        /// Keyed by file id, because OnDownloadFileComplete is matched on its fileid argument; the
        /// callback receives (code, local path, file id).
        /// </summary>
        private readonly Dictionary<string, Action<int, string, string>> downloadCallBack =
            new Dictionary<string, Action<int, string, string>>(); // fileid, filepat

        /// <summary>
        /// Keyed by file id; the callback receives (code, file id, recognized text) from
        /// OnSpeechToTextComplete.
        /// </summary>
        private readonly Dictionary<string, Action<int, string, string>> speechTextCallBack =
            new Dictionary<string, Action<int, string, string>>(); // fileid, text

        /// <summary>
        /// 开启麦克风采集（关闭检测仪，关闭当前所开启的语音功能，如：HIFI录制/伴奏录制）
        /// </summary>
        public bool EnableAudioCaptureDevice
        {
            get
            {
                return ITMGContext.GetInstance().GetAudioCtrl().IsAudioCaptureDeviceEnabled();
            }
            set
            {
                // The SDK reports failure through a return code rather than an exception, so a
                // rejected change is only logged. The getter reflects whatever state the SDK
                // actually kept. The other setters in this class follow the same pattern.
                int result = ITMGContext.GetInstance().GetAudioCtrl().EnableAudioCaptureDevice(value);
                if(result != OK)
                    Log.Error($"GME EnableAudioCaptureDevice error [code:{result}]");
                else
                    Log.Info("GME EnableAudioCaptureDevicer success ]");
            }
        }
        
        /// <summary>
        /// 开启/关闭发送语音
        /// </summary>
        public bool EnableAudioSend
        {
            get
            {
                return ITMGContext.GetInstance().GetAudioCtrl().IsAudioSendEnabled();
            }
            set
            {
                // Controls whether captured audio is sent to the room; it uses the same room audio
                // controller as EnableAudioCaptureDevice.
                int result = ITMGContext.GetInstance().GetAudioCtrl().EnableAudioSend(value);
                if(result != OK)
                    Log.Error($"GME EnableAudioSend error [code:{result}]");
                else
                    Log.Info("GME EnableAudioSend success ]");
            }
        }
        
        /// <summary>
        /// 开关扬声器
        /// </summary>
        public bool EnableAudioPlayDevice
        {
            get
            {
                return ITMGContext.GetInstance().GetAudioCtrl().IsAudioPlayDeviceEnabled();
            }
            set
            {
                // Speaker output for the room goes through the room audio controller, separate
                // from the voice-message playback volume in PttSpeakerVolume.
                int result = ITMGContext.GetInstance().GetAudioCtrl().EnableAudioPlayDevice(value);
                if (result != OK)
                    Log.Error($"GME EnableAudioPlayDevice error [code:{result}]");
                else
                    Log.Info("GME EnableAudioPlayDevice success ]");
            }
        }

        /// <summary>
        /// 开启/关闭语音接收（对语音输出音量影响）
        /// </summary>
        public bool EnableAudioRecv
        {
            get
            {
                return ITMGContext.GetInstance().GetAudioCtrl().IsAudioRecvEnabled();
            }
            set
            {
                // Receiving is toggled independently of the play device, so both EnableAudioRecv
                // and EnableAudioPlayDevice must be on for room audio to be heard.
                int result = ITMGContext.GetInstance().GetAudioCtrl().EnableAudioRecv(value);
                if(result != OK)
                    Log.Error($"GME EnableAudioRecv error [code:{result}]");
                else
                    Log.Info("GME EnableAudioRecv success ]");
            }
        }

        /// <summary>
        /// 是否进入房间
        /// </summary>
        public bool RoomEntered
        {
            get
            {
                return ITMGContext.GetInstance().IsRoomEntered();
            }
        }

        /// <summary>
        /// 房间ID
        /// </summary>
        public string RoomId
        {
            get
            {
                // The null-conditional calls make this return null instead of throwing if the
                // context or room object is missing. SwitchRoom compares this value with the
                // requested id.
                return ITMGContext.GetInstance()?.GetRoom()?.GetRoomID();
            }
        }

        /// <summary>
        /// 麦克音量，取值范围【0-100】
        /// </summary>
        public int MicVolume
        {
            get
            {
                return ITMGContext.GetInstance().GetAudioCtrl().GetMicVolume();
            }
            set
            {
                // No clamping is done here: a value outside 0–100 goes to the SDK as given, and a
                // rejection only shows up as a logged error code.
                int result = ITMGContext.GetInstance().GetAudioCtrl().SetMicVolume(value);
                if(result != OK)
                    Log.Error($"GME SetMicVolume error [code:{result}]");
                else
                    Log.Info($"<color='GREEN'>《《《《《《####### GME SetMicVolume success volume= {value}##########》》》》》》》</color>");
            }
        }

        /// <summary>
        /// 扬声器音量，取值范围【0-100】
        /// </summary>
        public int SpeakerVolume
        {
            get
            {
                return ITMGContext.GetInstance().GetAudioCtrl().GetSpeakerVolume();
            }
            set
            {
                // Same handling as MicVolume; the value is passed through unchanged and only the
                // SDK decides whether it is accepted.
                int result = ITMGContext.GetInstance().GetAudioCtrl().SetSpeakerVolume(value);
                if (result != OK)
                    Log.Error($"GME SetSpeakerVolume error [code:{result}]");
                else
                    Log.Info($"<color='GREEN'>《《《《《《####### GME SetSpeakerVolume success volume= {value}##########》》》》》》》</color>");
            }
        }

        /// <summary>
        /// Expects args[0] to be a boxed uint. Any other boxed type makes the unboxing cast throw
        /// InvalidCastException, and an empty array throws IndexOutOfRangeException.
        /// </summary>
        public void Init(params object[] args)
        {
            // Pending-request fields are reset first so that a re-initialized instance accepts new
            // requests.
            this.tcsEnter = null;
            this.tcsExit = null;
            this.tcsSwitch = null;
            this.tcsRecord = null;
            this.tcsPlayRecord = null;
            // userId must be set before the SDK Init and ApplyPTTAuthbuffer, since both read it.
            this.userId = (uint)args[0];
            
            Log.Info($"<color='GREEN'>>>>>>>>ITMGContext  Init    UserId = {userId}<<<<<<<<<</color>, {ITMGContext.GetInstance().GetSDKVersion()}");
            // If SDK init fails, the method returns here, so no event handlers are attached and no
            // voice-message authorization is requested.
            int result = ITMGContext.GetInstance().Init(AppID, this.userId.ToString());
            if (result != OK)
            {
                Log.Error($"GME SDK init error, code:{result}");
                return;
            }
            // Requests voice-message authorization once per Init, using an auth buffer built
            // without a room id.
            ApplyPTTAuthbuffer();
            
            // 进入房间回调
            ITMGContext.GetInstance().OnEnterRoomCompleteEvent += OnEnterRoomComplete;
            // 退出房间回调
            ITMGContext.GetInstance().OnExitRoomCompleteEvent += OnExitRoomComplete;
            // 房间内事件回调
            ITMGContext.GetInstance().onEventCallBack += OnRoomEvent;

            // 注册语音转文字完成回调，可以从通知消息里获取语音转文字的结果
            ITMGContext.GetInstance().GetPttCtrl().OnRecordFileComplete += OnRecordFileComplete;
            // Each handler subscribed here is removed again in Dispose, in the same order.
            ITMGContext.GetInstance().GetPttCtrl().OnPlayFileComplete += OnPlayFileComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnUploadFileComplete += OnUploadFileComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnDownloadFileComplete += OnDownloadFileComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnSpeechToTextComplete += OnSpeechToTextComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnStreamingSpeechComplete += OnStreamingSpeechComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnStreamingSpeechisRunning += OnStreamingRecisRunning;
        }

        /// <summary>
        /// Completes every waiting task before unsubscribing. Pending bool requests get false,
        /// recording gets code -1 and playback gets -1. Each upload, download or speech-to-text
        /// callback is invoked with (-1, "", ""), so its awaiting caller resumes with code -1 and
        /// empty strings.
        /// </summary>
        public void Dispose()
        {
            this.userId = 0;
            this.tcsEnter?.SetResult(false);
            this.tcsExit?.SetResult(false);
            this.tcsSwitch?.SetResult(false);
            this.tcsRecord?.SetResult(new RecordFile{code = -1});
            this.tcsPlayRecord?.SetResult(-1);
            this.tcsEnter = null;
            this.tcsExit = null;
            this.tcsSwitch = null;
            this.tcsRecord = null;
            this.tcsPlayRecord = null;
            
            // Each loop runs over a copy of the callbacks, since a resumed caller may start another
            // request, and each dictionary is cleared after its loop ends.
            foreach (var v in this.uploadCallBack.Values.ToArray())
            {
                v.Invoke(-1, "", "");
            }
            this.uploadCallBack.Clear();

            foreach (var v in this.downloadCallBack.Values.ToArray())
            {
                v.Invoke(-1, "", "");
            }
            this.downloadCallBack.Clear();

            foreach (var v in this.speechTextCallBack.Values.ToArray())
            {
                v.Invoke(-1, "", "");
            }
            this.speechTextCallBack.Clear();
            
            // 进入房间回调
            ITMGContext.GetInstance().OnEnterRoomCompleteEvent -= OnEnterRoomComplete;
            // 退出房间回调
            ITMGContext.GetInstance().OnExitRoomCompleteEvent -= OnExitRoomComplete;
            // 房间内事件回调
            ITMGContext.GetInstance().onEventCallBack -= OnRoomEvent;

            // 注册语音转文字完成回调，可以从通知消息里获取语音转文字的结果
            ITMGContext.GetInstance().GetPttCtrl().OnRecordFileComplete -= OnRecordFileComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnPlayFileComplete -= OnPlayFileComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnUploadFileComplete -= OnUploadFileComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnDownloadFileComplete -= OnDownloadFileComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnSpeechToTextComplete -= OnSpeechToTextComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnStreamingSpeechComplete -= OnStreamingSpeechComplete;
            ITMGContext.GetInstance().GetPttCtrl().OnStreamingSpeechisRunning -= OnStreamingRecisRunning;
            
            // Uninit runs last, after all handlers are detached and every pending task has been
            // completed.
            ITMGContext.GetInstance().Uninit();
        }

        /// <summary>
        /// 轮询
        /// </summary>
        public void Update()
        {
            // Poll lets the SDK deliver its queued events. The completion handlers below run from
            // it, so without regular Update calls every awaited request stays pending.
            ITMGContext.GetInstance().Poll();
        }

        /// <summary>
        /// 进入房间
        /// </summary>
        /// <param name="roomId"></param>
        public async ETTask<bool> EnterRoom(string roomId)
        {
            // Only one enter request may be pending. A second caller gets false immediately
            // instead of sharing the first caller's result.
            if(this.tcsEnter != null)return false;

            // The auth buffer depends on the room id, so each EnterRoom or SwitchRoom builds a
            // fresh one.
            byte[] arrBufferAuth = QAVAuthBuffer.GenAuthBuffer(int.Parse(AppID), roomId, userId.ToString(), AuthKey);
            Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME try to enter room id = {roomId}！！！！！！ 》》》》》》》</color>");
            // Enters with the fluency room type. A non-OK return means the SDK refused the
            // request, so the method returns false without waiting.
            int result = ITMGContext.GetInstance().EnterRoom(roomId, ITMGRoomType.ITMG_ROOM_TYPE_FLUENCY, arrBufferAuth);
            if (result != OK)
            {
                Log.Error($"GME enter room error [code:{result}]");
                this.tcsEnter?.SetResult(false);
                this.tcsEnter = null;
                return false;
            }

            // The completion source is created only after the SDK accepts the request.
            // OnEnterRoomComplete then resolves it with true when err is OK and false otherwise.
            this.tcsEnter = new ETTaskCompletionSource<bool>();

            return await this.tcsEnter.Task;
        }

        /// <summary>
        /// 退出房间
        /// </summary>
        public async ETTask<bool> ExitRoom()
        {
            // Same single-pending rule as EnterRoom. OnExitRoomComplete always resolves with true,
            // because its event carries no error code.
            if(this.tcsExit != null)return false;
            int result = ITMGContext.GetInstance().ExitRoom();
            if (result != OK)
            {
                Log.Error($"GME exit room error [code:{result}]");
                this.tcsExit?.SetResult(true);
                this.tcsExit = null;
                return false;
            }

            this.tcsExit = new ETTaskCompletionSource<bool>();

            return await this.tcsExit.Task;
        }
        
        /// <summary>
        /// 切换房间
        /// </summary>
        /// <param name="roomId"></param>
        public async ETTask<bool> SwitchRoom(string roomId)
        {
            // The checks run in this order: not in a room returns false, a switch already pending
            // returns false, and a switch to the current RoomId returns true without calling the
            // SDK. Example: while in room "1001", SwitchRoom("1001") returns true at once, whereas
            // SwitchRoom("1002") waits for the switch event.
            if (!this.RoomEntered)
            {
                Log.Error("GME switch room error cur not in room");
                return false;
            }
            if(this.tcsSwitch != null)return false;
            
            // 已经在房间里就不要切换了，
            if (this.RoomId == roomId)
            {
                return true;
            }
            
            byte[] arrBufferAuth = QAVAuthBuffer.GenAuthBuffer(int.Parse(AppID), roomId, userId.ToString(), AuthKey);
            Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME try to switch room id = {roomId}！！！！！！ 》》》》》》》</color>");
            // There is no dedicated completion event for this call. An OnRoomEvent of type
            // ChangeRoomEventType completes tcsSwitch through OnSwitchRoomComplete.
            int result = ITMGContext.GetInstance().GetRoom().SwitchRoom(roomId, arrBufferAuth);
            if (result != OK)
            {
                Log.Error($"GME switch room error [code:{result}]");
                this.tcsSwitch?.SetResult(false);
                this.tcsSwitch = null;
                return false;
            }

            this.tcsSwitch = new ETTaskCompletionSource<bool>();

            return await this.tcsSwitch.Task;
        }

        /// <summary>
        /// 设置voice type 变声效果
        /// </summary>
        private int VoiceType(VoiceChatComponent.VoiceTypes type)
        {
            // Maps the component's enum one to one onto the SDK effect constants; any value
            // without a case falls back to the original sound.
            switch (type)
            {
                case VoiceChatComponent.VoiceTypes.OriginalSound:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_ORIGINAL_SOUND;
                case VoiceChatComponent.VoiceTypes.Lolita:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_LOLITA;
                case VoiceChatComponent.VoiceTypes.Uncle:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_UNCLE;
                case VoiceChatComponent.VoiceTypes.Intangible:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_INTANGIBLE;
                case VoiceChatComponent.VoiceTypes.DeadFatboy:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_DEAD_FATBOY;
                case VoiceChatComponent.VoiceTypes.HeavyMental:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_HEAVY_MENTAL;
                case VoiceChatComponent.VoiceTypes.Dialect:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_DIALECT;
                case VoiceChatComponent.VoiceTypes.Influenza:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_INFLUENZA;
                case VoiceChatComponent.VoiceTypes.CagedAnimal:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_CAGED_ANIMAL;
                case VoiceChatComponent.VoiceTypes.HeavyMachine:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_HEAVY_MACHINE;
                case VoiceChatComponent.VoiceTypes.StrongCurrent:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_STRONG_CURRENT;
                case VoiceChatComponent.VoiceTypes.KinderGarten:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_KINDER_GARTEN;
                case VoiceChatComponent.VoiceTypes.Huang:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_HUANG;
                default:
                    return ITMGAudioEffectCtrl.VOICE_TYPE_ORIGINAL_SOUND;
            }
        }

        /// <summary>
        /// 翻转变声设置
        /// </summary>
        public void SetVoiceType(VoiceChatComponent.VoiceTypes type)
        {
            // Applies the effect through the audio effect controller. Failure is only logged, and
            // the caller gets no result.
            int result = ITMGContext.GetInstance().GetAudioEffectCtrl().SetVoiceType(VoiceType(type));
            if (result != OK)
                Log.Error($"GME set voice type error [code:{result}]");
        }

        /// <summary>
        /// 申请语音授权
        /// </summary>
        private int ApplyPTTAuthbuffer()
        {
            // The room id is null here, so this authorization is not tied to any room.
            byte[] arrBufferAuth = QAVAuthBuffer.GenAuthBuffer(int.Parse(AppID), null, userId.ToString(), AuthKey);
            return ITMGContext.GetInstance().GetPttCtrl().ApplyPTTAuthbuffer(arrBufferAuth);
        }

        /// <summary>
        /// 设置最大录制时间
        /// </summary>
        public int SetMaxMessageLength(int msTime)
        {
            // The SDK code is logged on failure and also returned unchanged, as in the other
            // int-returning recording methods.
            int result = ITMGContext.GetInstance().GetPttCtrl().SetMaxMessageLength(msTime);
            if (result != OK)
                Log.Error($"GME SetMaxMessageLength error [code:{result}]");
            return result;
        }

        /// <summary>
        /// 开始录制并启动实时语音转文字翻译
        /// 支持使用中文或英文录音，实时语音识别功能支持八种语言
        /// 普通话、英语、粤语、上海话、河南话、四川话、湖南话、陕西话
        /// </summary>
        /// <param name="fileDir">录制后本地保存文件的路径</param>
        /// <returns></returns>
        public int StartRecordingWithStreamingRecognition(string fileDir)
        {
            // Recording starts here but finishes through StopRecording, which waits for
            // OnRecordFileComplete. The streaming-recognition events go to handlers with empty
            // bodies, so no streaming text is forwarded by this class.
            int result = ITMGContext.GetInstance().GetPttCtrl().StartRecordingWithStreamingRecognition(fileDir);
            
            if (result != OK)
                Log.Error($"GME StartRecordingWithStreamingRecognition error [code:{result}]");
            return result;
        }

        /// <summary>
        /// 开始录制并启动实时语音转文字翻译，支持实时语音翻译
        /// 实时语音翻译功能支持十二种语言，包括：
        /// 中文、英文、日文、韩文、德文、法文、俄文、意大利文、西班牙文、葡萄牙文、印尼文、越南文
        /// </summary>
        /// <param name="filePath">录制后本地保存文件的路径</param>
        /// <param name="speechLanguage"></param>
        /// <param name="translateLanguage"></param>
        /// <returns></returns>
        public int StartRecordingWithStreamingRecognition(string filePath, string speechLanguage,
            string translateLanguage)
        {
            // Behaves like the one-argument overload, but also passes the source language and the
            // translation target to the SDK.
            int result = ITMGContext.GetInstance().GetPttCtrl().StartRecordingWithStreamingRecognition(filePath, speechLanguage, translateLanguage);
            if (result != OK)
                Log.Error($"GME StartRecordingWithStreamingRecognition error [code:{result}]");
            return result;
        }

        /// <summary>
        /// 开始录制
        /// </summary>
        /// <param name="fileDir">录制后本地保存文件的路径</param>
        /// <returns></returns>
        public int StartRecording(string fileDir)
        {
            // Starts a plain recording without recognition. End it with StopRecording to receive
            // the saved path, or with CancelRecording.
            int result = ITMGContext.GetInstance().GetPttCtrl().StartRecording(fileDir);
            if (result != OK)
                Log.Error($"GME StartRecording error [code:{result}]");
            return result;
        }

        /// <summary>
        /// 停止录制
        /// </summary>
        public async ETTask<RecordFile> StopRecording()
        {
            // If a StopRecording is already waiting, a second call returns
            // ERR_VOICE_RECORD_RECORDING_ERR without calling the SDK.
            if (this.tcsRecord != null)return new RecordFile{code = ERR_VOICE_RECORD_RECORDING_ERR};
            
            // If the SDK rejects the stop, its error code is returned directly and no completion
            // source is created.
            int result = ITMGContext.GetInstance().GetPttCtrl().StopRecording();
            if (result != OK)
            {
                Log.Error($"GME StopRecording error [code:{result}]");
                this.tcsRecord?.SetResult(new RecordFile{code = result});
                return new RecordFile{code = result};
            }

            // OnRecordFileComplete later fills this with the code and the file path reported by
            // the SDK.
            this.tcsRecord = new ETTaskCompletionSource<RecordFile>();

            return await this.tcsRecord.Task;
        }

        /// <summary>
        /// 暂停录制
        /// </summary>
        public int PauseRecording()
        {
            int result = ITMGContext.GetInstance().GetPttCtrl().PauseRecording();
            if (result != OK)
                Log.Error($"GME PauseRecording error [code:{result}]");
            return result;
        }

        /// <summary>
        /// 恢复录制
        /// </summary>
        public int ResumeRecording()
        {
            int result = ITMGContext.GetInstance().GetPttCtrl().ResumeRecording();
            if (result != OK)
                Log.Error($"GME ResumeRecording error [code:{result}]");
            return result;
        }

        /// <summary>
        /// 取消录制
        /// </summary>
        public int CancelRecording()
        {
            int result = ITMGContext.GetInstance().GetPttCtrl().CancelRecording();
            if (result != OK)
                Log.Error($"GME CancelRecording error [code:{result}]");
            
            // Completes any waiting StopRecording with this cancel call's own code. A successful
            // cancel therefore resumes that caller with code OK and no file path.
            this.tcsRecord?.SetResult(new RecordFile{code = result});
            this.tcsRecord = null;
            return result;
        }

        /// <summary>
        /// 获取采集声音响度，当调用StartRecording后可用。返回录音等级[1~100]
        /// </summary>
        /// <returns></returns>
        public int GetPttMicLevel()
        {
            // Reads the voice-message controller, not the room controller, so the level is
            // meaningful while recording.
            return ITMGContext.GetInstance().GetPttCtrl().GetMicLevel();
        }

        /// <summary>
        /// 录音音量，取值范围【0-100】
        /// </summary>
        public int PttMicVolume
        {
            get
            {
                return ITMGContext.GetInstance().GetPttCtrl().GetMicVolume();
            }
            set
            {
                // These go to the voice-message controller, so they set recording and playback
                // volume for messages separately from MicVolume and SpeakerVolume, which use the
                // room audio controller.
                int result = ITMGContext.GetInstance().GetPttCtrl().SetMicVolume(value);
                if (result != OK)
                    Log.Error($"GME SetPttMicVolume error [code:{result}]");
                else
                    Log.Info($"<color='GREEN'>《《《《《《####### GME SetPttMicVolume success volume= {value}##########》》》》》》》</color>");
            }
        }
        
        /// <summary>
        /// 扬声器音量，取值范围【0-100】
        /// </summary>
        public int PttSpeakerVolume
        {
            get
            {
                return ITMGContext.GetInstance().GetPttCtrl().GetSpeakerVolume();
            }
            set
            {
                int result = ITMGContext.GetInstance().GetPttCtrl().SetSpeakerVolume(value);
                if (result != OK)
                    Log.Error($"GME SetPttSpeakerVolume error [code:{result}]");
                else
                    Log.Info($"<color='GREEN'>《《《《《《####### GME SetPttSpeakerVolume success volume= {value}##########》》》》》》》</color>");
            }
        }

        /// <summary>
        /// 播放录音文件
        /// </summary>
        /// <param name="filePath">录音文件的本地路径</param>
        /// <param name="voiceType">变声类型</param>
        public async ETTask<int> PlayRecordedFile(string filePath, VoiceChatComponent.VoiceTypes voiceType = VoiceChatComponent.VoiceTypes.OriginalSound)
        {
            // Only one playback may be awaited. A second call returns ERR_VOICE_PLAYER_PLAYING_ERR
            // and leaves the current playback untouched.
            if (this.tcsPlayRecord != null)return ERR_VOICE_PLAYER_PLAYING_ERR;
            
            // The effect is chosen per playback through VoiceType, independently of SetVoiceType,
            // which targets the audio effect controller.
            int result = ITMGContext.GetInstance().GetPttCtrl().PlayRecordedFile(filePath, VoiceType(voiceType));
            if (result != OK)
            {
                Log.Error($"GME PlayRecordedFile error [code:{result}]");
                this.tcsPlayRecord?.SetResult(0);
                this.tcsPlayRecord = null;
                return result;
            }

            // OnPlayFileComplete resolves this with the code the SDK reports for the finished
            // playback.
            this.tcsPlayRecord = new ETTaskCompletionSource<int>();

            return await this.tcsPlayRecord.Task;
        }

        /// <summary>
        /// 停止播放录音文件
        /// </summary>
        public int StopPlayFile()
        {
            // Does not touch tcsPlayRecord. A waiting PlayRecordedFile resumes only when the SDK
            // raises OnPlayFileComplete.
            int result = ITMGContext.GetInstance().GetPttCtrl().StopPlayFile();
            if (result != OK)
            {
                Log.Error($"GME StopPlayFile error [code:{result}]");
                return result;
            }

            return result;
        }

        /// <summary>
        /// 获取录音文件大小
        /// </summary>
        public int GetFileSize(string filePath)
        {
            int result = ITMGContext.GetInstance().GetPttCtrl().GetFileSize(filePath);
            if (result != OK)
                Log.Error($"GME GetFileSize error [code:{result}]");
            return result;
        }

        /// <summary>
        /// 获取语音文件的时长
        /// </summary>
        public int GetVoiceFileDuration(string filePath)
        {
            return ITMGContext.GetInstance().GetPttCtrl().GetVoiceFileDuration(filePath);
        }

        /// <summary>
        /// 上传录音文件
        /// </summary>
        /// <param name="filePath">录音文件路径</param>
        /// <returns></returns>
        public async ETTask<RecordFileWithId> UploadRecordedFile(string filePath)
        {
            // Uploads of different paths may run at once. Uploading the same path again while one
            // is pending returns ERR_REPETITIVE_OPERATION without calling the SDK.
            if (this.uploadCallBack.ContainsKey(filePath))
                return new RecordFileWithId{ code = ERR_REPETITIVE_OPERATION};
            
            // On SDK rejection the code is returned directly; the dictionary entry is registered
            // only after the SDK accepts the upload.
            int result = ITMGContext.GetInstance().GetPttCtrl().UploadRecordedFile(filePath);
            if (result != OK)
            {
                Log.Error($"GME UploadRecordedFile error [code:{result}]");
                if (this.uploadCallBack.TryGetValue(filePath, out Action<int, string, string> callback))
                {
                    callback.Invoke(result, filePath, "");
                    this.uploadCallBack.Remove(filePath);
                }
                
                return new RecordFileWithId{code = result};
            }

            ETTaskCompletionSource<RecordFileWithId> tcs = new ETTaskCompletionSource<RecordFileWithId>();
            // The lambda captures this call's own completion source. OnUploadFileComplete finds it
            // by filepath, invokes it and then removes the entry, so a later upload of that path
            // is accepted again.
            this.uploadCallBack[filePath] = (errorCode, path, id) =>
            {
                tcs.SetResult(new RecordFileWithId { code = errorCode, filePath = path, fileId = id });
            };

            return await tcs.Task;
        }

        /// <summary>
        /// 下载语音文件
        /// </summary>
        /// <param name="fileID">需要下载的语音文件标识</param>
        /// <param name="downloadFilePath">下载下来的语音文件的路径</param>
        /// <returns></returns>
        public async ETTask<RecordFileWithId> DownloadRecordedFile(string fileID, string downloadFilePath)
        {
            // Pending downloads are keyed by file id, so requesting the same id twice at once is
            // refused, even with different target paths.
            if (this.downloadCallBack.ContainsKey(fileID))
                return new RecordFileWithId{ code = ERR_REPETITIVE_OPERATION};
            
            int result = ITMGContext.GetInstance().GetPttCtrl().DownloadRecordedFile(fileID, downloadFilePath);
            if (result != OK)
            {
                Log.Error($"GME DownloadRecordedFile error [code:{result}]");
                if (this.downloadCallBack.TryGetValue(fileID, out Action<int, string, string> callback))
                {
                    callback.Invoke(result, "", fileID);
                    this.downloadCallBack.Remove(fileID);
                }
                
                return new RecordFileWithId{code = result};
            }

            ETTaskCompletionSource<RecordFileWithId> tcs = new ETTaskCompletionSource<RecordFileWithId>();
            // OnDownloadFileComplete matches on fileid and passes on the path the SDK reports,
            // which becomes filePath in the result.
            this.downloadCallBack[fileID] = (errorCode, path, id) =>
            {
                tcs.SetResult(new RecordFileWithId { code = errorCode, filePath = path, fileId = id });
            };

            return await tcs.Task;
        }

        /// <summary>
        /// 语音文件转文字
        /// </summary>
        /// <param name="fileID">需要转文字的语音文件标识</param>
        /// <param name="speechLanguage">语音文件的语言，例如：中文普通话，可传cmn-Hans-CN</param>
        /// <param name="translatelanguage">翻译的目标语言，如果设置为空，则返回speechLanguage。 
        /// voiceLanguage、voiceTranslateLanguage支持如下语言： 
        /// 中文普通话：cmn-Hans-CN，默认 
        /// 英文：en-US 
        /// 中文粤语：yue-Hant-HK 
        /// 中文台湾国语：cmn-Hant-TW 
        /// 中文四川话：cmn-Hans-SC 
        /// 中文上海话：cmn-Hans-SH 
        /// 中文河南话：cmn-Hans-HN 
        /// 中文陕西话：cmn-Hans-SN 
        /// 中文湖南话：cmn-Hans-HN 
        /// 日文：ja-JP 
        /// 韩文：ko-KR 
        /// 西班牙文：es-ES 
        /// 法文：fr-FR 
        /// 德文：de-DE 
        /// 意大利文：it-IT 
        /// 泰文：th-TH 
        /// 葡萄牙文：pt-PT 
        /// 土耳其文：tr-TR</param>
        /// <returns></returns>
        public async ETTask<RecordText> SpeechToText(string fileID, string speechLanguage, string translatelanguage)
        {
            // Pending conversions are keyed by file id, so converting the same file twice at once
            // is refused with ERR_REPETITIVE_OPERATION.
            if (this.speechTextCallBack.ContainsKey(fileID))
                return new RecordText{ code = ERR_REPETITIVE_OPERATION};
            
            int result = 0;
            // The SDK overload is picked by which languages are given. Neither uses the SDK
            // default, a target passes source and target (the source defaulting to cmn-Hans-CN),
            // and only speechLanguage passes it alone.
            if (string.IsNullOrEmpty(speechLanguage) && string.IsNullOrEmpty(translatelanguage))
            {
                result = ITMGContext.GetInstance().GetPttCtrl().SpeechToText(fileID);
            }
            else if (!string.IsNullOrEmpty(translatelanguage))
            {
                result = ITMGContext.GetInstance().GetPttCtrl().SpeechToText(fileID, string.IsNullOrEmpty(speechLanguage) ? "cmn-Hans-CN" : speechLanguage, translatelanguage);
            }
            else if (!string.IsNullOrEmpty(speechLanguage))
            {
                result = ITMGContext.GetInstance().GetPttCtrl().SpeechToText(fileID, speechLanguage);
            }

            if (result != OK)
            {
                Log.Error($"GME SpeechToText error [code:{result}]");
                if (this.speechTextCallBack.TryGetValue(fileID, out Action<int, string, string> callback))
                {
                    callback.Invoke(result, fileID, "");
                    this.speechTextCallBack.Remove(fileID);
                }
                
                return new RecordText{code = result};
            }
            
            ETTaskCompletionSource<RecordText> tcs = new ETTaskCompletionSource<RecordText>();
            // OnSpeechToTextComplete passes (code, fileid, text), which is stored here as code,
            // fileId and result.
            this.speechTextCallBack[fileID] = (errorCode, id, text) =>
            {
                tcs.SetResult(new RecordText { code = errorCode, fileId = id, result = text });
            };

            return await tcs.Task;
        }

        /// <summary>
        /// 进入房间结果回调
        /// </summary>
        private void OnEnterRoomComplete(int err, string errInfo)
        {
            if (err != OK)
                Log.Error($"GME enter room error [{err}:{errInfo}]");
            else
                Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME enter room success！！！！！！ 》》》》》》》</color>");

            // The field is cleared before SetResult. This way, if the resumed code calls EnterRoom
            // again, it is not rejected as still pending. The other completion handlers use the
            // same order.
            var tcs = this.tcsEnter;
            this.tcsEnter = null;
            tcs?.SetResult(err == OK);
        }
        
        /// <summary>
        /// 退出房间结果回调
        /// </summary>
        private void OnExitRoomComplete()
        {
            // Always reports success, since this event has no error argument.
            Log.Info("<color='GREEN'>《《《《《《####### GME exit room success ##########》》》》》》》</color>");
            var tcs = this.tcsExit;
            this.tcsExit = null;
            tcs?.SetResult(true);
        }

        /// <summary>
        /// 切换房间结果回调
        /// </summary>
        private void OnSwitchRoomComplete(int err, string errInfo)
        {
            // err is the room event's subType and errInfo is its data string; only OK counts as a
            // successful switch.
            if (err != OK)
                Log.Error($"GME switch room error [{err}:{errInfo}]");
            else
                Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME switch room success！！！！！！ 》》》》》》》</color>");

            var tcs = this.tcsSwitch;
            this.tcsSwitch = null;
            tcs?.SetResult(err == OK);
        }

        /// <summary>
        /// 房间回调
        /// </summary>
        private void OnRoomEvent(int type, int subType, string data)
        {
            Log.Info($"GME OnRoomEvent  type = {type}, subTpe = {subType}, data = {data}");
            // Every room event is logged, but only the switch-room type completes a request.
            if (type == ChangeRoomEventType)
                this.OnSwitchRoomComplete(subType, data);
        }

        /// <summary>
        /// 录制回调
        /// </summary>
        /// <param name="code">0正确</param>
        /// <param name="filepath">录音文件路径</param>
        private void OnRecordFileComplete(int code, string filepath)
        {
            if (code != OK)
                Log.Error($"GME OnRecordFileComplete error [{code}]");
            else
                Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME OnRecordFileComplete success path = {filepath}！！！！！！ 》》》》》》》</color>");
            // The path comes from the event, so StopRecording returns whichever file the SDK
            // reports.
            var tcs = this.tcsRecord;
            this.tcsRecord = null;
            tcs?.SetResult(new RecordFile{code = code, filePath = filepath});
        }

        /// <summary>
        /// 播放回调
        /// </summary>
        /// <param name="code">0正确</param>
        /// <param name="filepath">录音文件路径</param>
        private void OnPlayFileComplete(int code, string filepath)
        {
            if (code != OK)
                Log.Error($"GME OnPlayFileComplete error [{code}]");
            else
                Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME OnPlayFileComplete success path = {filepath}！！！！！！ 》》》》》》》</color>");
            var tcs = this.tcsPlayRecord;
            this.tcsPlayRecord = null;
            tcs?.SetResult(code);
        }

        /// <summary>
        /// 上传回调
        /// </summary>
        /// <param name="code">0正确</param>
        /// <param name="filepath">录音文件路径</param>
        /// <param name="fileid"></param>
        private void OnUploadFileComplete(int code, string filepath, string fileid)
        {
            if (code != OK)
                Log.Error($"GME OnUploadFileComplete error [{code}]");
            else
                Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME OnUploadFileComplete success path = {filepath} fileid = {fileid}！！！！！！ 》》》》》》》</color>");
            
            // Events for paths with no pending entry, such as after Dispose has cleared the
            // dictionary, are logged and otherwise ignored.
            if (!this.uploadCallBack.TryGetValue(filepath, out Action<int, string, string> callback))
                return;

            this.uploadCallBack.Remove(filepath);
            callback.Invoke(code, filepath, fileid);
        }

        /// <summary>
        /// 下载回调
        /// </summary>
        /// <param name="code">0正确</param>
        /// <param name="filepath">录音文件路径</param>
        /// <param name="fileid"></param>
        private void OnDownloadFileComplete(int code, string filepath, string fileid)
        {
            if (code != OK)
                Log.Error($"GME OnDownloadFileComplete error [{code}]");
            else
                Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME OnDownloadFileComplete success path = {filepath} fileid = {fileid}！！！！！！ 》》》》》》》</color>");
            
            // The lookup uses fileid, matching the key DownloadRecordedFile registered; unmatched
            // events are only logged.
            if (!this.downloadCallBack.TryGetValue(fileid, out Action<int, string, string> callback))
                return;

            this.downloadCallBack.Remove(fileid);
            callback.Invoke(code, filepath, fileid);
        }

        /// <summary>
        /// 语音转文字结果回调
        /// </summary>
        private void OnSpeechToTextComplete(int code, string fileid, string result)
        {
            if (code != OK)
                Log.Error($"GME OnSpeechToTextComplete error [{code}]");
            else
                Log.Info($"<color='GREEN'>《《《《《《《！！！！！GME OnSpeechToTextComplete success fileid = {fileid}！！！！！！ 》》》》》》》</color>");
            
            // The lookup uses fileid, matching SpeechToText's key; the text reaches the caller as
            // RecordText.result.
            if (!this.speechTextCallBack.TryGetValue(fileid, out Action<int, string, string> callback))
                return;

            this.speechTextCallBack.Remove(fileid);
            callback.Invoke(code, fileid, result);
        }
        
        /// <summary>
        /// Subscribed in Init and removed in Dispose. The body is empty, so final streaming results
        /// are dropped.
        /// </summary>
        private void OnStreamingSpeechComplete(int code, string fileid, string filepath, string result)
        {
        }

        /// <summary>
        /// Also empty, so in-progress streaming results are received but not passed on.
        /// </summary>
        private void OnStreamingRecisRunning(int code, string fileid, string filePath, string result)
        {
        }
    }
}
