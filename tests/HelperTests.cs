/*
 * Tests for helper code: word filtering, the RC4, DES and AES ciphers, component log extensions
 * and the console filter, the clipboard, size clamping and ReferenceCollector lookup. The Android
 * side is a fake: its Calls list records each "receiver.method" call with its arguments, and its
 * Returns map supplies results under the same names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ETModel;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        [Fact]
        public void WordFilterCatchesListedWordsEvenSpacedAndKeepsCleanText()
        {
            using IDisposable scene = Frames.Scene();
            Game.Scene.AddComponent<ResourcesComponent>();
            Game.Scene.AddComponent<ConfigComponent>();
            FilterComponent filter = Game.Scene.AddComponent<FilterComponent>();
            // Both groups come from configuration, which is why the resource and config components
            // are added before the filter.
            Assert.Equal(2, filter.filterWordGroups.Count);
            Assert.True(filter.FilterWorldGroup("cheap spam here"));
            // Separators between the letters do not hide a listed word.
            Assert.True(filter.FilterWorldGroup("c.h.e.a.t"));
            Assert.True(filter.FilterWorldGroup("only $5"));
            Assert.False(filter.FilterWorldGroup("good game, well played"));
            // "sp" is only part of a word and passes.
            Assert.False(filter.FilterWorldGroup("sp"));
        }

        [Fact]
        public void CiphersRoundTripAndRc4MatchesItsKnownStream()
        {
            RC4 rc4 = new RC4(Encoding.ASCII.GetBytes("Key"));
            byte[] secret = rc4.StreamEncrypt(Encoding.ASCII.GetBytes("Plaintext"));
            // This is the expected ciphertext in hex for this key and plaintext; each decrypt
            // below builds a new RC4 from the same key.
            Assert.Equal("BB0182FFD28F12DDDD", Convert.ToHexString(secret));
            Assert.Equal("Plaintext", Encoding.ASCII.GetString(new RC4(Encoding.ASCII.GetBytes("Key")).StreamDecrypt(secret)));
            // The string overloads also round-trip non-ASCII text.
            Assert.Equal("狼人 night", new RC4(Encoding.ASCII.GetBytes("Key")).StreamDecrypt(new RC4(Encoding.ASCII.GetBytes("Key")).StreamEncrypt("狼人 night")));

            byte[] key8 = Encoding.ASCII.GetBytes("12345678");
            DES des = new DES(key8, key8);
            Assert.Equal("狼人 night", des.Decrypt(des.Encrypt("狼人 night")));
            byte[] key16 = Encoding.ASCII.GetBytes("0123456789abcdef");
            AES aes = new AES(key16, key16);
            string sealedText = aes.Encrypt("seer checks wolf");
            Assert.NotEqual("seer checks wolf", sealedText);
            Assert.Equal("seer checks wolf", aes.Decrypt(sealedText));
            // Decrypting with a different second byte array must throw rather than return text.
            Assert.ThrowsAny<Exception>(() => new AES(key16, Encoding.ASCII.GetBytes("fedcba9876543210")).Decrypt(sealedText));
        }

        public class Chatter : ETModel.Component
        {
        }

        [Fact]
        public void LogsCarryTheirSourceAndTheFilterDropsOnlyLowLevels()
        {
            List<string> lines = new List<string>();
            Application.logMessageReceived += (message, stack, type) => lines.Add(message);
            Chatter chatter = new Chatter();
            chatter.LogInfo("hello");
            // A component's log line carries the nested type's full name, joined with "+", and its
            // InstanceId.
            Assert.Contains(lines, l => l.Contains("hello") && l.Contains("Tests.HelperTests+Chatter") && l.Contains("InstanceId="));
            chatter.LogTrace("trace-1");
            chatter.LogDebug("debug-1");
            // An assertion that holds logs nothing and one that fails logs its message; the static
            // Log.Assert behaves the same.
            chatter.LogAssert(true, "kept quiet");
            chatter.LogAssert(false, "assert-1");
            new GameObject("lamp").LogDebug("debug-2");
            Log.Assert(1 > 2, "assert-2");
            Assert.All(new[] { "trace-1", "debug-1", "assert-1", "debug-2", "assert-2" }, m => Assert.Contains(lines, l => l.Contains(m)));
            Assert.DoesNotContain(lines, l => l.Contains("kept quiet"));

            // With Chatter blacklisted, its warning is dropped but its error still gets through,
            // and the error text holds the messages of both the outer and the inner exception.
            LogToUnityConsole console = UnityEngine.Object.FindObjectOfType<LogToUnityConsole>();
            console.include = LogToUnityConsole.EInclude.BlackList;
            console.blackList = new[] { "Chatter" };
            try
            {
                lines.Clear();
                chatter.LogWarning("dropped");
                chatter.LogError(new InvalidOperationException("outer", new ArgumentException("inner")), "kept");
                Assert.DoesNotContain(lines, l => l.Contains("dropped"));
                Assert.Contains(lines, l => l.Contains("kept") && l.Contains("outer") && l.Contains("inner"));
            }
            finally
            {
                // Turned off again in finally so later tests see the console filter off.
                console.include = LogToUnityConsole.EInclude.None;
            }
        }

        [Fact]
        public void ClipboardGoesThroughTheAndroidClipboardManager()
        {
            Clipboard.SetText("room 1234");
            Assert.Equal(new object[] { "text", "room 1234" }, AndroidJavaObject.Calls.Last(c => c.method == "android.content.ClipData.newPlainText").args);
            Assert.Equal("clipboard", AndroidJavaObject.Calls.Last(c => c.method == "currentActivity.getSystemService").args[0]);
            Assert.Contains(AndroidJavaObject.Calls, c => c.method == "getSystemService.setPrimaryClip");

            // The Returns entry answers the toString call made on coerceToText, and GetText
            // returns that value.
            AndroidJavaObject.Returns["coerceToText.toString"] = "copied on the phone";
            Assert.Equal("copied on the phone", Clipboard.GetText());
            // GetText passes the current activity to coerceToText as its context.
            Assert.Equal("currentActivity", ((AndroidJavaObject)AndroidJavaObject.Calls.Last(c => c.method == "getItemAt.coerceToText").args.Single()).className);
        }

        [Fact]
        public void SizesClampToTheirBoxAndReferencesResolveByKey()
        {
            // Expected numbers: a 200 by 100 size in a 400 box becomes 100 by 100; a limit of 100
            // on 200 by 400 gives 50 by 100, keeping the ratio with the longer side at the limit;
            // clampSizeByWidth with 100 on 400 by 200 gives 100 by 50.
            Assert.Equal((100f, 100f), Pair(Vector2Ex.clampSize(new Vector2(200, 100), new Vector2(400, 400))));
            Assert.Equal((50f, 100f), Pair(Vector2Ex.clampSize(100, new Vector2(200, 400))));
            Assert.Equal((100f, 50f), Pair(Vector2Ex.clampSizeByWidth(100, new Vector2(400, 200))));
            // isZero uses a tolerance, so 0.00001 counts as zero.
            Assert.True(new Vector2(0.00001f, 0).isZero());

#pragma warning disable CS0612
            ReferenceCollector collector = new GameObject("Refs").AddComponent<ReferenceCollector>();
#pragma warning restore CS0612
            GameObject first = new GameObject("first");
            collector.data.Add(new ReferenceCollectorData { key = "icon", gameObject = first });
            collector.data.Add(new ReferenceCollectorData { key = "icon", gameObject = new GameObject("second") });
            // OnAfterDeserialize builds the lookup from data, and with two entries under "icon"
            // the first one is kept.
            collector.OnAfterDeserialize();
            Assert.Same(first, collector.Get<GameObject>("icon"));
            // Get<T> returns null when the stored object is not a T, and GetObject returns null
            // for an unknown key.
            Assert.Null(collector.Get<Texture2D>("icon"));
            Assert.Null(collector.GetObject("missing"));
        }

        private static (float, float) Pair(Vector2 v) => (v.x, v.y);
    }
}
