/*
 * Wraps request callbacks so that a request ending with no response is queued for re-sending
 * instead of reaching its callback. All state is static: the connection watchable, the pending
 * callbacks and the failed-request queue. Register must wrap a callback before its request is
 * sent. A null response marks the connection lost and starts a 5-second polling loop through
 * InputHandler, and the queue is re-sent once the device is reachable. The handler that raises
 * OnConnectionLost and OnReconnected is attached only when an instance is constructed.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using UnityEngine;

namespace Dorvorio.Core.ExceptionHandling
{
    public class NetworkHandler
    {
        public static bool HasInternetConnection => Application.internetReachability != NetworkReachability.NotReachable;
        public static readonly FloatWatchable ReconnectCountdown = new();

        private static readonly BoolWatchable _hasConnection = new(true);
        private static readonly List<OnRequestFinishedDelegate> _pending = new();
        private static readonly Queue<FailedRequest> _failed = new();

        public static Action OnConnectionLost;
        public static Action OnReconnected;

        public NetworkHandler()
        {
            _hasConnection.Value = HasInternetConnection;
            // Plain assignment replaces any earlier handler, so the most recently constructed
            // instance is the one notified.
            _hasConnection.OnChanged = OnConnectionChanged;
        }

        public static OnRequestFinishedDelegate Register(OnRequestFinishedDelegate callback)
        {
            _pending.Add(callback);

            // Created before the lambda so the closure and the queued entry share it; GateCallback
            // is set afterwards because the lambda cannot refer to itself.
            var failedRequest = new FailedRequest();
            var gateCallback = new OnRequestFinishedDelegate((req, res) =>
            {
                _pending.Remove(callback);
                // A null response means no answer arrived; the caller's callback is skipped and
                // the same gate is kept for the retry.
                if (res == null)
                {
                    Debug.Log("NetworkHandler: 1 request failed");

                    failedRequest.Request = req;
                    OnBadConnection(failedRequest);
                    return;
                }

                // Any response, even an error status, counts as proof of connection.
                _hasConnection.Value = true;
                callback(req, res);
            });

            failedRequest.GateCallback = gateCallback;
            return gateCallback;
        }

        private class FailedRequest
        {
            public OnRequestFinishedDelegate GateCallback;
            public HTTPRequest Request;
        }

        private static void OnBadConnection(FailedRequest failedRequest)
        {
            _hasConnection.Value = false;
            _failed.Enqueue(failedRequest);
            DirtyRetry();

            Debug.Log(
                $"NetworkHandler.OnBadConnection(). Uri path: {failedRequest.Request.CurrentUri.AbsolutePath}\n{_failed.Count} total failed requests queued for re-send.\n");
        }

        private void OnConnectionChanged(bool isConnected)
        {
            Debug.Log($"NetworkHandler.OnConnectionChanged(). isConnected: {isConnected}");
            if (isConnected)
            {
                ResendAll();
                OnReconnected?.Invoke();
            }
            else
            {
                OnConnectionLost?.Invoke();
                DirtyRetry();
            }
        }

        private static void DirtyRetry()
        {
            Debug.Log("NetworkHandler.DirtyRetry(). 5 seconds until next network-check");
            InputHandler.Instance.CallTimerId("NetworkHandler_retry", 5f, () => { TryRetry(); });
        }

        private static void TryRetry()
        {
            // Checks device reachability, not a real request; the connection flag turns true only
            // once a re-sent request answers.
            if (HasInternetConnection)
            {
                ResendAll();
                return;
            }

            DirtyRetry();
        }

        public static void ResendAll()
        {
            Debug.Log("NetworkHandler.ResendAll()");
            foreach (var failedRequest in _failed)
            {
                _pending.Add(failedRequest.GateCallback);
                failedRequest.Request.Send();
            }

            // Cleared after the loop because a Queue cannot change while it is enumerated;
            // requests that fail again re-enter through their gate.
            _failed.Clear();
        }
    }
}
