/*
 * Does the host's part, as Unity would with the scene: creates the scene object holding
 * GlobalConfigComponent, with the fields serialized in Assets/scene.json, and Init; starts the
 * stand-in game server at the manager address the scene names; runs the model assembly's
 * RuntimeInitializeOnLoadMethod methods, sends Start, then runs frames until the boot completes or
 * fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ETModel;
using UnityEngine;

namespace Boot
{
    public class SceneData
    {
        public APPType appType;
        public Hotfix.EDllConfig dllConfig;
        public BaseGlobalProto[] globalProtos;
    }

    public static class ExampleHost
    {
        public static string ScenePath => Path.Combine(Application.dataPath, "scene.json");

        public static GameObject CreateScene(SceneData scene)
        {
            GameObject gameObject = new GameObject("Global");
            GlobalConfigComponent config = gameObject.AddComponent<GlobalConfigComponent>();
            config.appType = scene.appType;
            config.globalProtos = scene.globalProtos;
            gameObject.AddComponent<Init>().dllConfig = scene.dllConfig;
            return gameObject;
        }

        /// <summary>Sends Start, then Update and LateUpdate each frame until the boot completes, fails or runs out of frames.</summary>
        public static bool RunFrames(GameObject gameObject, int maxFrames)
        {
            int errors = 0;
            Action<string, string, LogType> countErrors = (message, stack, type) => errors += type == LogType.Exception ? 1 : 0;
            Application.logMessageReceived += countErrors;
            // As Unity does once the scene is loaded, the model assembly's
            // RuntimeInitializeOnLoadMethod methods run before Start.
            foreach (MethodInfo method in typeof(Init).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) method.Invoke(null, null);
            }
            gameObject.SendMessage("Start");
            for (int frame = 0; frame < maxFrames && !Game.IsStartComplete && errors == 0; frame++)
            {
                Time.frameCount = frame;
                gameObject.SendMessage("Update");
                gameObject.SendMessage("LateUpdate");
                Thread.Sleep(10);
            }
            Application.logMessageReceived -= countErrors;
            return Game.IsStartComplete;
        }

        public static int Main()
        {
            SceneData scene = JsonUtility.FromJson<SceneData>(File.ReadAllText(ScenePath));
            using GameServer.HttpFileServer server = new GameServer.HttpFileServer(scene.globalProtos[(int)scene.appType].ManagerUrl, Path.Combine(AppContext.BaseDirectory, "server"));
            GameObject gameObject = CreateScene(scene);
            bool started = RunFrames(gameObject, 3000);
            Console.WriteLine(started ? "Boot complete: control handed to the hotfix assembly." : "Boot did not complete.");
            gameObject.SendMessage("OnApplicationQuit");
            return started ? 0 : 1;
        }
    }
}
