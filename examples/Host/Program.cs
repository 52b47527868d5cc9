using System;
using System.Collections;
using System.Globalization;
using FrameworkNs;
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
    /// <summary>
    /// Does the host's part, as Unity does when it loads a game's first scene: a GameObject with RuntimeSetup
    /// starts the framework, then the scene's start-up coroutines bring up configs, the channel, the language
    /// and the modules of scene 0 on the engine stand-in's player loop.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var setupObject = new GameObject("RuntimeSetup");
            setupObject.SetActive(false);
            var setup = setupObject.AddComponent<RuntimeSetup>();
            setup.OnSetup = new UnityEvent();
            setup.OnSetup.AddListener(() =>
            {
                Framework.InitServiceContainer(null);
                Framework.Init();
            });
            setupObject.SetActive(true);

            var done = false;
            var scene = new GameObject("FirstScene").AddComponent<FirstScene>();
            scene.StartCoroutine(StartUp(() => done = true));
            for (var frame = 0; !done && frame < 600; frame++)
            {
                PlayerLoop.RunFrame();
            }

            Console.WriteLine(Framework.GetDependency());
            Console.WriteLine($"Inited: {Framework.IsInited}, frames run: {Time.frameCount}");
            Console.WriteLine($"Channel set up: {Framework.DistributeChannel.IsSetup}");
            Console.WriteLine($"Language: {Framework.I18nMgr.CurrentLanguage.Name}");
            return done && Framework.IsInited ? 0 : 1;
        }

        private static IEnumerator StartUp(Action onDone)
        {
            yield return Framework.ConfigMgr.InitAsync();
            yield return Framework.DistributeChannel.InitAsync();
            Framework.I18nMgr.Init(new FrameworkNs.LocalizationNs.Language(CultureInfo.CurrentUICulture.Name));
            Framework.I18nMgr.SetLanguage(Framework.I18nMgr.GetAvailableLanguage());
            yield return Framework.ModuleMgr.LoadModulesAsync(0, progress => Console.WriteLine($"Loading modules: {progress:P0}"));
            Framework.ModuleMgr.StartModules();
            onDone();
        }

        private class FirstScene : MonoBehaviour
        {
        }
    }
}
