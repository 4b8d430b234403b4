// Stand-in for the GameSparks SDK's GS class: connection flags, availability event, and request delivery on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        static readonly List<Action> durableQueue = new List<Action>();

        public static bool Available { get; private set; }

        public static bool Authenticated { get; internal set; }

        public static Action<bool> GameSparksAvailable { get; set; }

        // Asks for the connection again: on a later frame, if the backend is online, it becomes available.
        public static void Reconnect()
        {
            Connect();
        }

        internal static void Connect()
        {
            Host.Later(() =>
            {
                if (!LocalBackend.Online)
                {
                    return;
                }
                Available = true;
                if (GameSparksAvailable != null)
                {
                    GameSparksAvailable(true);
                }
                var queued = durableQueue.ToArray();
                durableQueue.Clear();
                foreach (var send in queued)
                {
                    send();
                }
            });
        }

        internal static void Disconnect()
        {
            Available = false;
        }

        internal static void Clear()
        {
            Available = false;
            Authenticated = false;
            GameSparksAvailable = null;
            durableQueue.Clear();
        }

        // The request is answered on a later frame. With no connection a durable request waits for the
        // connection; any other gets an error response.
        internal static void Send(Dictionary<string, object> request, bool durable, Action<GSData> deliver)
        {
            Host.Later(() =>
            {
                if (!Available)
                {
                    if (durable)
                    {
                        durableQueue.Add(() => Send(request, durable, deliver));
                        return;
                    }
                    deliver(new GSData(LocalBackend.Error("connection", "timeout")));
                    return;
                }
                try
                {
                    deliver(new GSData(LocalBackend.Handle(request)));
                }
                finally
                {
                    LocalBackend.SendMessages();
                }
            });
        }
    }
}
