/*
 * Stand-in for the GME voice SDK (outside code). No voice service is reached: recordings are written
 * to local files, "uploads" are copied into a local store under the temp folder and named by a file
 * id, downloads copy them back, and every result comes back through the SDK events on Poll, as the
 * real SDK delivers them. Speech to text is not rebuilt: it answers ERR_SERVICE_NOT_AVAILABLE.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GME
{
    public static class QAVError
    {
        public const int OK = 0;
        public const int ERR_FAIL = 1;
        public const int ERR_REPETITIVE_OPERATION = 1001;
        public const int ERR_NOT_INIT = 1003;
        public const int ERR_NOT_IN_ROOM = 1004;
        public const int ERR_SERVICE_NOT_AVAILABLE = 1005;
        public const int ERR_VOICE_RECORD_RECORDING_ERR = 4099;
        public const int ERR_VOICE_RECORD_NOT_RECORDING = 4100;
        public const int ERR_VOICE_PLAYER_PLAYING_ERR = 4101;
        public const int ERR_VOICE_FILE_NOT_FOUND = 4102;
    }

    public enum ITMGRoomType { ITMG_ROOM_TYPE_FLUENCY = 1, ITMG_ROOM_TYPE_STANDARD = 2, ITMG_ROOM_TYPE_HIGHQUALITY = 3 }

    public static class QAVAuthBuffer
    {
        public static byte[] GenAuthBuffer(int appId, string roomId, string userId, string authKey)
        {
            // The buffer is only the four values joined by '|' as UTF-8 text, and nothing in this
            // stub ever checks it, unlike the SDK, where the buffer is produced with the
            // authentication key and checked by the voice service.
            return Encoding.UTF8.GetBytes($"{appId}|{roomId}|{userId}|{authKey}");
        }
    }

    public class ITMGContext
    {
        /// <summary>Room event type sent when a SwitchRoom finishes (subType is the result code).</summary>
        public const int EVENT_ID_ROOM_SWITCHED = 13;
        private static ITMGContext instance;
        internal readonly Queue<Action> events = new Queue<Action>();
        private readonly ITMGAudioCtrl audioCtrl = new ITMGAudioCtrl();
        private readonly ITMGPTT pttCtrl;
        private readonly ITMGRoom room;
        private readonly ITMGAudioEffectCtrl effectCtrl = new ITMGAudioEffectCtrl();
        internal string userId;

        public event Action<int, string> OnEnterRoomCompleteEvent;
        public event Action OnExitRoomCompleteEvent;
        public event Action<int, int, string> onEventCallBack;

        private ITMGContext()
        {
            this.pttCtrl = new ITMGPTT(this);
            this.room = new ITMGRoom(this);
        }

        public static ITMGContext GetInstance() => instance ??= new ITMGContext();

        /// <summary>
        /// Gives a fixed text instead of the SDK's version string.
        /// </summary>
        public string GetSDKVersion() => "stand-in";
        public ITMGAudioCtrl GetAudioCtrl() => this.audioCtrl;
        public ITMGPTT GetPttCtrl() => this.pttCtrl;
        public ITMGRoom GetRoom() => this.room;
        public ITMGAudioEffectCtrl GetAudioEffectCtrl() => this.effectCtrl;

        public int Init(string appId, string openId)
        {
            if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(openId)) return QAVError.ERR_FAIL;
            this.userId = openId;
            return QAVError.OK;
        }

        public int Uninit()
        {
            this.userId = null;
            this.room.roomId = null;
            this.events.Clear();
            return QAVError.OK;
        }

        public void Poll()
        {
            while (this.events.Count > 0) this.events.Dequeue()();
        }

        public bool IsRoomEntered() => this.room.roomId != null;

        public int EnterRoom(string roomId, ITMGRoomType roomType, byte[] authBuffer)
        {
            if (this.userId == null) return QAVError.ERR_NOT_INIT;
            if (string.IsNullOrEmpty(roomId) || authBuffer == null) return QAVError.ERR_FAIL;
            // The room type is ignored here, and every entry succeeds on the next Poll; in the SDK
            // the room type sets the audio quality of the room.
            this.events.Enqueue(() => { this.room.roomId = roomId; this.OnEnterRoomCompleteEvent?.Invoke(QAVError.OK, ""); });
            return QAVError.OK;
        }

        public int ExitRoom()
        {
            if (this.room.roomId == null) return QAVError.ERR_NOT_IN_ROOM;
            this.events.Enqueue(() => { this.room.roomId = null; this.OnExitRoomCompleteEvent?.Invoke(); });
            return QAVError.OK;
        }

        internal void RaiseRoomEvent(int type, int subType, string data) => this.onEventCallBack?.Invoke(type, subType, data);
    }

    public class ITMGRoom
    {
        private readonly ITMGContext context;
        internal string roomId;

        internal ITMGRoom(ITMGContext context) { this.context = context; }

        public string GetRoomID() => this.roomId;

        public int SwitchRoom(string targetRoomId, byte[] authBuffer)
        {
            if (this.roomId == null) return QAVError.ERR_NOT_IN_ROOM;
            this.context.events.Enqueue(() =>
            {
                this.roomId = targetRoomId;
                this.context.RaiseRoomEvent(ITMGContext.EVENT_ID_ROOM_SWITCHED, QAVError.OK, targetRoomId);
            });
            return QAVError.OK;
        }
    }

    public class ITMGAudioCtrl
    {
        private bool captureDevice, audioSend, playDevice, audioRecv;
        private int micVolume = 100, speakerVolume = 100;

        public bool IsAudioCaptureDeviceEnabled() => this.captureDevice;
        /// <summary>
        /// Each Enable call here only stores the flag and returns OK at once, while the SDK
        /// switches the real capture or playback device or stream on or off.
        /// </summary>
        public int EnableAudioCaptureDevice(bool enable) { this.captureDevice = enable; return QAVError.OK; }
        public bool IsAudioSendEnabled() => this.audioSend;
        public int EnableAudioSend(bool enable) { this.audioSend = enable; return QAVError.OK; }
        public bool IsAudioPlayDeviceEnabled() => this.playDevice;
        public int EnableAudioPlayDevice(bool enable) { this.playDevice = enable; return QAVError.OK; }
        public bool IsAudioRecvEnabled() => this.audioRecv;
        public int EnableAudioRecv(bool enable) { this.audioRecv = enable; return QAVError.OK; }
        public int GetMicVolume() => this.micVolume;
        public int SetMicVolume(int volume) { this.micVolume = volume; return QAVError.OK; }
        public int GetSpeakerVolume() => this.speakerVolume;
        public int SetSpeakerVolume(int volume) { this.speakerVolume = volume; return QAVError.OK; }
    }

    public class ITMGAudioEffectCtrl
    {
        public const int VOICE_TYPE_ORIGINAL_SOUND = 0;
        public const int VOICE_TYPE_LOLITA = 1;
        public const int VOICE_TYPE_UNCLE = 2;
        public const int VOICE_TYPE_INTANGIBLE = 3;
        public const int VOICE_TYPE_DEAD_FATBOY = 4;
        public const int VOICE_TYPE_HEAVY_MENTAL = 5;
        public const int VOICE_TYPE_DIALECT = 6;
        public const int VOICE_TYPE_INFLUENZA = 7;
        public const int VOICE_TYPE_CAGED_ANIMAL = 8;
        public const int VOICE_TYPE_HEAVY_MACHINE = 9;
        public const int VOICE_TYPE_STRONG_CURRENT = 10;
        public const int VOICE_TYPE_KINDER_GARTEN = 11;
        public const int VOICE_TYPE_HUANG = 12;

        public int VoiceType { get; private set; }

        public int SetVoiceType(int type)
        {
            if (type < VOICE_TYPE_ORIGINAL_SOUND || type > VOICE_TYPE_HUANG) return QAVError.ERR_FAIL;
            this.VoiceType = type;
            return QAVError.OK;
        }
    }

    /// <summary>Voice messages: 16 kHz mono 16-bit PCM of silence, one file per recording.</summary>
    public class ITMGPTT
    {
        private const int BytesPerMs = 32;
        private readonly ITMGContext context;
        private byte[] authBuffer;
        private int maxMessageLength = 60000;
        private string recordingPath;
        private DateTime recordStart;
        private TimeSpan recorded;
        private bool paused;
        private string playingPath;
        private int micVolume = 100, speakerVolume = 100;

        public event Action<int, string> OnRecordFileComplete;
        public event Action<int, string> OnPlayFileComplete;
        public event Action<int, string, string> OnUploadFileComplete;
        public event Action<int, string, string> OnDownloadFileComplete;
        public event Action<int, string, string> OnSpeechToTextComplete;
        public event Action<int, string, string, string> OnStreamingSpeechComplete;
        public event Action<int, string, string, string> OnStreamingSpeechisRunning;

        internal ITMGPTT(ITMGContext context) { this.context = context; }

        /// <summary>The local store that stands in for the voice message service.</summary>
        public static string StorePath => Path.Combine(Path.GetTempPath(), "gme-standin-store");

        public int ApplyPTTAuthbuffer(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0) return QAVError.ERR_FAIL;
            this.authBuffer = buffer;
            return QAVError.OK;
        }

        public int SetMaxMessageLength(int msTime)
        {
            if (msTime <= 0) return QAVError.ERR_FAIL;
            this.maxMessageLength = msTime;
            return QAVError.OK;
        }

        public int StartRecording(string filePath)
        {
            if (this.context.userId == null || this.authBuffer == null) return QAVError.ERR_NOT_INIT;
            if (this.recordingPath != null) return QAVError.ERR_VOICE_RECORD_RECORDING_ERR;
            this.recordingPath = filePath;
            this.recordStart = DateTime.Now;
            this.recorded = TimeSpan.Zero;
            this.paused = false;
            return QAVError.OK;
        }

        /// <summary>
        /// The streaming overloads only start a plain recording and ignore both languages, so
        /// OnStreamingSpeechisRunning and OnStreamingSpeechComplete are never raised here, unlike
        /// the SDK, which sends recognized text through them.
        /// </summary>
        public int StartRecordingWithStreamingRecognition(string filePath) => StartRecording(filePath);

        public int StartRecordingWithStreamingRecognition(string filePath, string speechLanguage, string translateLanguage) => StartRecording(filePath);

        public int PauseRecording()
        {
            if (this.recordingPath == null || this.paused) return QAVError.ERR_VOICE_RECORD_NOT_RECORDING;
            this.recorded += DateTime.Now - this.recordStart;
            this.paused = true;
            return QAVError.OK;
        }

        public int ResumeRecording()
        {
            if (this.recordingPath == null || !this.paused) return QAVError.ERR_VOICE_RECORD_NOT_RECORDING;
            this.recordStart = DateTime.Now;
            this.paused = false;
            return QAVError.OK;
        }

        public int StopRecording()
        {
            if (this.recordingPath == null) return QAVError.ERR_VOICE_RECORD_NOT_RECORDING;
            string path = this.recordingPath;
            if (!this.paused) this.recorded += DateTime.Now - this.recordStart;
            int ms = Math.Min((int)this.recorded.TotalMilliseconds, this.maxMessageLength);
            this.recordingPath = null;
            this.context.events.Enqueue(() =>
            {
                int code = QAVError.OK;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    File.WriteAllBytes(path, new byte[ms * BytesPerMs]);
                }
                catch (Exception) { code = QAVError.ERR_FAIL; }
                this.OnRecordFileComplete?.Invoke(code, path);
            });
            return QAVError.OK;
        }

        public int CancelRecording()
        {
            if (this.recordingPath == null) return QAVError.ERR_VOICE_RECORD_NOT_RECORDING;
            this.recordingPath = null;
            return QAVError.OK;
        }

        /// <summary>
        /// The level is derived from the volume setting: half of it while recording and not paused
        /// (the default 100 gives 50), otherwise 0. The SDK measures the microphone input instead.
        /// </summary>
        public int GetMicLevel() => this.recordingPath != null && !this.paused ? this.micVolume / 2 : 0;
        public int GetMicVolume() => this.micVolume;
        public int SetMicVolume(int volume) { this.micVolume = volume; return QAVError.OK; }
        public int GetSpeakerVolume() => this.speakerVolume;
        public int SetSpeakerVolume(int volume) { this.speakerVolume = volume; return QAVError.OK; }

        public int PlayRecordedFile(string filePath, int voiceType)
        {
            if (this.playingPath != null) return QAVError.ERR_VOICE_PLAYER_PLAYING_ERR;
            if (!File.Exists(filePath)) return QAVError.ERR_VOICE_FILE_NOT_FOUND;
            this.playingPath = filePath;
            // The voice type is ignored and no sound is played: playback "ends" on the next Poll
            // whatever the file's length. The SDK plays the audio and reports completion when it
            // ends.
            this.context.events.Enqueue(() =>
            {
                if (this.playingPath != filePath) return;
                this.playingPath = null;
                this.OnPlayFileComplete?.Invoke(QAVError.OK, filePath);
            });
            return QAVError.OK;
        }

        public int StopPlayFile()
        {
            string path = this.playingPath;
            if (path == null) return QAVError.ERR_FAIL;
            this.playingPath = null;
            this.context.events.Enqueue(() => this.OnPlayFileComplete?.Invoke(QAVError.OK, path));
            return QAVError.OK;
        }

        public int GetFileSize(string filePath) => File.Exists(filePath) ? (int)new FileInfo(filePath).Length : 0;

        public int GetVoiceFileDuration(string filePath) => GetFileSize(filePath) / BytesPerMs;

        public int UploadRecordedFile(string filePath)
        {
            if (this.authBuffer == null) return QAVError.ERR_NOT_INIT;
            if (!File.Exists(filePath)) return QAVError.ERR_VOICE_FILE_NOT_FOUND;
            this.context.events.Enqueue(() =>
            {
                string fileId = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(StorePath);
                File.Copy(filePath, Path.Combine(StorePath, fileId));
                this.OnUploadFileComplete?.Invoke(QAVError.OK, filePath, fileId);
            });
            return QAVError.OK;
        }

        public int DownloadRecordedFile(string fileId, string downloadFilePath)
        {
            if (this.authBuffer == null) return QAVError.ERR_NOT_INIT;
            if (string.IsNullOrEmpty(fileId)) return QAVError.ERR_FAIL;
            this.context.events.Enqueue(() =>
            {
                string stored = Path.Combine(StorePath, fileId);
                if (!File.Exists(stored))
                {
                    this.OnDownloadFileComplete?.Invoke(QAVError.ERR_VOICE_FILE_NOT_FOUND, downloadFilePath, fileId);
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(downloadFilePath)));
                File.Copy(stored, downloadFilePath, true);
                this.OnDownloadFileComplete?.Invoke(QAVError.OK, downloadFilePath, fileId);
            });
            return QAVError.OK;
        }

        public int SpeechToText(string fileId) => QAVError.ERR_SERVICE_NOT_AVAILABLE;
        public int SpeechToText(string fileId, string speechLanguage) => QAVError.ERR_SERVICE_NOT_AVAILABLE;
        public int SpeechToText(string fileId, string speechLanguage, string translateLanguage) => QAVError.ERR_SERVICE_NOT_AVAILABLE;
    }
}
