using System;
using System.Collections.Generic;
using System.Linq;
using Best.HTTP;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The web rules that the game's scripts rely on.
    /// </summary>
    public class EngineTests
    {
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
}
