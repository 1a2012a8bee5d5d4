/*
 * Supplies a voice chat implementation that captures, sends and plays no audio. VoiceChatNull
 * keeps four device, send and receive flags and a room-entered flag in fields. It reports success
 * for each room call at once, and Init and Dispose both reset all five flags to false. RecordFile,
 * RecordFileWithId and RecordText are plain result holders that pair a status code with a file
 * path, a file id or a text result.
 */
using System;

namespace ETModel
{
    public class RecordFile
    {
        public int code;
        public string filePath;
    }

    public class RecordFileWithId
    {
        public int code;
        public string filePath;
        public string fileId;
    }

    public class RecordText
    {
        public int code;
        public string fileId;

        public string result;
    }

    /// <summary>
    /// Lets code written against VoiceChatInterface run with no voice backend. Each ETTask it
    /// returns is already completed, so awaiting callers continue without waiting.
    /// </summary>
    public class VoiceChatNull : VoiceChatInterface
    {
        bool enableAudioCaptureDevice = false;
        public bool EnableAudioCaptureDevice
        {
            get
            {
                return this.enableAudioCaptureDevice;
            }
            set
            {
                this.enableAudioCaptureDevice = value;
            }
        }

        bool enableAudioSend = false;
        public bool EnableAudioSend
        {
            get
            {
                return this.enableAudioSend;
            }
            set
            {
                this.enableAudioSend = value;
            }
        }

        bool enableAudioPlayDevice = false;
        public bool EnableAudioPlayDevice
        {
            get
            {
                return this.enableAudioPlayDevice;
            }
            set
            {
                this.enableAudioPlayDevice = value;
            }
        }

        bool enableAudioRecv = false;
        public bool EnableAudioRecv
        {
            get
            {
                return this.enableAudioRecv;
            }
            set
            {
                this.enableAudioRecv = value;
            }
        }

        /// <summary>
        /// Set only by EnterRoom and ExitRoom and cleared by Init and Dispose; SwitchRoom leaves it
        /// unchanged.
        /// </summary>
        bool roomEntered = false;
        public bool RoomEntered
        {
            get
            {
                return this.roomEntered;
            }
        }

        /// <summary>
        /// Has no setter and is never assigned here, so it always reads as null.
        /// </summary>
        public string RoomId
        {
            get;
        }

        /// <summary>
        /// Reads 0 whatever was written, since the setter discards the value; the Ptt volumes
        /// below, by contrast, keep what is assigned.
        /// </summary>
        public int MicVolume
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public int SpeakerVolume
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(params System.Object[] args)
        {
            this.enableAudioCaptureDevice = false;
            this.enableAudioSend = false;
            this.enableAudioPlayDevice = false;
            this.enableAudioRecv = false;
            this.roomEntered = false;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            this.enableAudioCaptureDevice = false;
            this.enableAudioSend = false;
            this.enableAudioPlayDevice = false;
            this.enableAudioRecv = false;
            this.roomEntered = false;
        }

        public void Update()
        {
        }

        /// <summary>
        /// 进入房间
        /// </summary>
        public ETTask<bool> EnterRoom(string roomId)
        {
            // The room id is ignored and only the flag changes, so RoomEntered turns true even for
            // a null or empty id.
            this.roomEntered = true;
            return ETTask.FromResult<bool>(true);
        }

        /// <summary>
        /// 退出房间
        /// </summary>
        public ETTask<bool> ExitRoom()
        {
            this.roomEntered = false;
            return ETTask.FromResult<bool>(true);
        }

        /// <summary>
        /// 切换房间 
        /// </summary>
        public ETTask<bool> SwitchRoom(string roomId)
        {
            return ETTask.FromResult<bool>(true);
        }

        /// <summary>
        /// Accepts any voice type and keeps nothing, so later calls behave the same.
        /// </summary>
        public void SetVoiceType(VoiceChatComponent.VoiceTypes type)
        {

        }

        public int PttMicVolume { get; set; }
        public int PttSpeakerVolume { get; set; }

        public int SetMaxMessageLength(int msTime) => 0;
        public int StartRecordingWithStreamingRecognition(string fileDir) => 0;
        public int StartRecordingWithStreamingRecognition(string filePath, string speechLanguage, string translateLanguage) => 0;
        public int StartRecording(string fileDir) => 0;
        public ETTask<RecordFile> StopRecording() => ETTask.FromResult(new RecordFile());
        public int PauseRecording() => 0;
        public int ResumeRecording() => 0;
        public int CancelRecording() => 0;
        public int GetPttMicLevel() => 0;
        public ETTask<int> PlayRecordedFile(string filePath, VoiceChatComponent.VoiceTypes voiceType) => ETTask.FromResult(0);
        public int StopPlayFile() => 0;
        public int GetFileSize(string filePath) => 0;
        public int GetVoiceFileDuration(string filePath) => 0;
        public ETTask<RecordFileWithId> UploadRecordedFile(string filePath) => ETTask.FromResult(new RecordFileWithId { filePath = filePath });
        public ETTask<RecordFileWithId> DownloadRecordedFile(string fileID, string downloadFilePath) => ETTask.FromResult(new RecordFileWithId { fileId = fileID, filePath = downloadFilePath });
        public ETTask<RecordText> SpeechToText(string fileID, string speechLanguage, string translatelanguage) => ETTask.FromResult(new RecordText { fileId = fileID });
    }
}
