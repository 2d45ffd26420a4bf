using System;
using System.Collections.Generic;
using System.Linq;
using Best.HTTP;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using MelvoRio.CantWaitToLearn.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// The engine, container, timing and web rules that the game's installers and scripts rely on.
    /// </summary>
    public class EngineTests
    {
        public class Service { }
        public class Tagged { }
        public class Special : Tagged { }
        public class Consumer { [Inject] public Tagged Tagged; }
        public class Made { public readonly string A, B, C; public readonly Tagged D; public Made(string a, string b, string c, Tagged d) { A = a; B = b; C = c; D = d; } public class Factory : PlaceholderFactory<string, string, string, Tagged, Made> { } }

        public class Probe : MonoBehaviour
        {
            [Inject] public Service One;
            [Inject] public Service Two;
            [Inject(Id = "main")] public Service Main;
            [Inject] public Consumer Consumer;
            [Inject] public Made.Factory Factory;
            [Inject] public Probe Self;
            public bool InjectedBeforeAwake;
            private void Awake() => InjectedBeforeAwake = One != null && Self == this;
        }

        public class ProbeInstaller : MonoInstaller
        {
            public override void InstallBindings()
            {
                Container.Bind<Service>().AsTransient();
                Container.Bind<Service>().WithId("main").AsCached();
                Container.Bind<Tagged>().AsSingle();
                Container.Bind<Tagged>().To<Special>().AsSingle().WhenInjectedInto<Consumer>();
                Container.Bind<Consumer>().AsSingle();
                Container.BindFactory<string, string, string, Tagged, Made, Made.Factory>();
                Container.Bind<Probe>().FromComponentInHierarchy().AsSingle();
            }
        }

        [Fact]
        public void SceneContextInjectsBeforeAwakeWithTheBindingRules()
        {
            SceneManager.RegisterScene("ContainerTest", () =>
            {
                SceneCatalogueAccess.Context(typeof(ProbeInstaller));
                new GameObject("Holder").AddComponent<Probe>();
            });
            new GameHarness().Start("ContainerTest");
            var probe = UnityEngine.Object.FindObjectOfType<Probe>();
            Assert.True(probe.InjectedBeforeAwake);
            Assert.NotSame(probe.One, probe.Two);
            Assert.NotSame(probe.One, probe.Main);
            Assert.IsType<Special>(probe.Consumer.Tagged);
            var made = probe.Factory.Create("a", "b", "c", null);
            Assert.Equal(("a", "b", "c"), (made.A, made.B, made.C));
            Assert.NotSame(made, probe.Factory.Create("a", "b", "c", null));
        }

        // Delays, tweens and coroutines count in virtual time, a frame at a time.
        [Fact]
        public void DelaysAndTweensRunOnVirtualTime()
        {
            new GameHarness().Start();
            var start = Time.time;
            var delayed = false;
            async UniTaskVoid Wait() { await UniTask.Delay(1000); delayed = true; }
            Wait().Forget();
            var target = new GameObject("Tweened").transform;
            float? completedAt = null;
            target.DOMove(new Vector3(10, 0, 0), 2f).SetEase(Ease.Linear).OnComplete(() => completedAt = Time.time);
            EngineLoop.RunFor(0.5f);
            Assert.False(delayed);
            Assert.InRange(target.position.x, 2f, 3f);
            EngineLoop.RunFor(0.6f);
            Assert.True(delayed);
            EngineLoop.RunUntilIdle();
            Assert.Equal(10f, target.position.x, 3);
            Assert.Equal(start + 2f, completedAt.Value, 1);
        }

        // The game's own web request class, over the Best.HTTP stand-in, against the server stand-in.
        [Fact]
        public void WebRequestsReachTheServerOnTheMainThread()
        {
            new GameHarness().Start();
            var results = new List<WebRequest.ResultStateType>();
            async UniTaskVoid Fetch(string path) => results.Add(await new WebRequest(new Uri(BackendFixture.Url + path), HTTPMethods.Get).Send());
            Fetch("/content/README.md").Forget();
            Fetch("/content/missing.json").Forget();
            EngineLoop.RunUntilIdle();
            // The two answers may come back in either order.
            Assert.Equal(new[] { WebRequest.ResultStateType.Success, WebRequest.ResultStateType.ErrorResponse }, results.OrderBy(r => r));
        }
    }

    internal static class SceneCatalogueAccess
    {
        public static SceneContext Context(params Type[] installers) => MelvoRio.CantWaitToLearn.App.SceneCatalogue.Context(installers);
    }
}
