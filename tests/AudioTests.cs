using System;
using System.IO;
using ETModel;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AudioTests
    {
        private static AudioSource Source(long instanceId) => ((AudioSession)Game.EventSystem.Get(instanceId)).Source;

        [Fact]
        public void EffectsAndMusicPlayWithSettingsStopAndExpire()
        {
            using IDisposable scene = Frames.Scene();
            Game.Scene.AddComponent<ResourcesComponent>();
            AudioComponent audio = Game.Scene.AddComponent<AudioComponent>();
            ETTask init = audio.InitFileInfo();
            Assert.True(Frames.RunUntil(() => init.IsCompleted));

            audio.SetEffectVolume(0.5f);
            audio.SetEffectMute(true);
            long click = audio.PlayEffect("click", 0.8f, true);
            Assert.Equal(0.4f, Source(click).volume, 3);
            Assert.True(Source(click).mute);
            Assert.Equal(0L, audio.PlayEffect("unknown"));

            audio.PlayBgMusic("bgm");
            Assert.Equal("bgm", audio.BgmName);
            audio.StopAllEffect();
            Assert.False(Source(click).isPlaying);

            bool ended = false;
            audio.PlayEffect("click", 1, false, () => ended = true);
            ETTask sequence = audio.PlayEffectSeq("click##click");
            Assert.True(Frames.RunUntil(() => ended && sequence.IsCompleted));
            Assert.Contains("click", audio.GetCurPlayingSound());

            AudioAsset.KeepTime = 0;
            long last = audio.PlayEffect("click");
            Assert.True(Frames.RunUntil(() => audio.GetCurPlayingSound().Count == 0));
            Assert.Null(Game.EventSystem.Get(last));
            AudioAsset.KeepTime = 60 * 1000;
        }

        [Fact]
        public void VoiceMessageRecordsUploadsDownloadsAndReportsSdkErrors()
        {
            using IDisposable scene = Frames.Scene();
            VoiceChatComponent voice = Game.Scene.AddComponent<VoiceChatComponent, object>(1001u);
            Assert.True(Frames.Wait(voice.EnterRoom("1234")));
            Assert.True(voice.RoomEntered);

            string dir = Directory.CreateTempSubdirectory("voice").FullName;
            Assert.Equal(0, voice.StartRecording(Path.Combine(dir, "a.pcm")));
            RecordFile record = Frames.Wait(voice.StopRecording());
            Assert.Equal(0, record.code);
            RecordFileWithId upload = Frames.Wait(voice.UploadRecordedFile(record.filePath));
            Assert.Equal(0, upload.code);
            RecordFileWithId download = Frames.Wait(voice.DownloadRecordedFile(upload.fileId, Path.Combine(dir, "b.pcm")));
            Assert.Equal(File.ReadAllBytes(record.filePath), File.ReadAllBytes(download.filePath));
            Assert.Equal(0, Frames.Wait(voice.PlayRecordedFile(download.filePath)));

            RecordText text = Frames.Wait(voice.SpeechToText(upload.fileId));
            Assert.Equal(GME.QAVError.ERR_SERVICE_NOT_AVAILABLE, text.code);
            Assert.Equal(GME.QAVError.ERR_SERVICE_NOT_AVAILABLE, Frames.Wait(voice.SpeechToText(upload.fileId, "", "en-US")).code);
            Assert.True(Frames.Wait(voice.ExitRoom()));
            Assert.False(voice.RoomEntered);
        }
    }
}
