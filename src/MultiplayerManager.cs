/*
 * Connects to the machine server named in a lobby result and reads its lines into a queue on a
 * background task. In Update, each line becomes a MultiEvent with data for the listeners
 * registered for that event. The queue is the state that the reader task and Update share, so
 * events read from the server reach their listeners on the main thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using CaldeZa;
using UnityEngine;
using MultiplayerMSG = proto;

public enum MultiEvent
{
    CONNECTING,
    CONNECTION_SUCCESS,
    CONNECTION_FAILED,
    CONNECTION_LOST,
    LOGIN_SUCCESS,
    LOGIN_FAILED,
    STATUS_CHANGED
}

/// <summary>A listener of multiplayer events; two are equal when they wrap the same method of the same object.</summary>
public class EventDelegate
{
    public delegate void Callback(MultiEvent e, object data);

    readonly Callback callback;

    public EventDelegate(Callback callback)
    {
        this.callback = callback;
    }

    public void Execute(MultiEvent e, object data)
    {
        callback(e, data);
    }

    /// <summary>
    /// Delegates compare by target and method, so a new EventDelegate around the same method
    /// removes one registered earlier.
    /// </summary>
    public override bool Equals(object other) => other is EventDelegate d && d.callback.Equals(callback);

    public override int GetHashCode() => callback.GetHashCode();
}

/// <summary>
/// The connection to the online machine server that the lobby hands back. Each line the server
/// sends is an event name and its data; the events are raised in Update.
/// </summary>
public class MultiplayerManager : MonoBehaviour
{
    public static MultiplayerManager Instance;
    public int wattingSeconds = 60;

    /// <summary>
    /// Holds one entry per listener and event, so adding the same pair twice makes it run twice per
    /// event.
    /// </summary>
    readonly List<(EventDelegate listener, MultiEvent e)> listeners = new List<(EventDelegate, MultiEvent)>();
    TcpClient client;
    StreamWriter writer;
    ConcurrentQueue<string> received;
    string machine;

    void Awake()
    {
        Instance = this;
    }

    public void addListeners(EventDelegate listener, params MultiEvent[] events)
    {
        foreach (MultiEvent e in events)
        {
            listeners.Add((listener, e));
        }
    }

    public void removeListener(EventDelegate listener)
    {
        listeners.RemoveAll(l => l.listener.Equals(listener));
    }

    void Raise(MultiEvent e, object data = null)
    {
        // The snapshot lets a listener add or remove listeners while events are being raised.
        foreach (var l in listeners.Where(l => l.e == e).ToList())
        {
            l.listener.Execute(e, data);
        }
    }

    public void onLoobyResult(LoobyDataResult result)
    {
        Raise(MultiEvent.CONNECTING);
        // Any earlier connection is closed and its queue dropped, so lines that its reader still
        // enqueues are never raised. On failure, received stays null and Update reads nothing.
        client?.Close();
        received = null;
        machine = result.machine;
        try
        {
            // The constructor connects before returning, blocking the caller. Only a
            // SocketException counts as a failed connection.
            client = new TcpClient(result.host, result.port);
        }
        catch (SocketException)
        {
            Raise(MultiEvent.CONNECTION_FAILED);
            return;
        }
        writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
        received = new ConcurrentQueue<string>();
        Receive(new StreamReader(client.GetStream()), received);
        Raise(MultiEvent.CONNECTION_SUCCESS);
    }

    /// <summary>Reads the server's lines on a thread of its own; the end of the connection reads as CONNECTION_LOST.</summary>
    static void Receive(StreamReader reader, ConcurrentQueue<string> queue)
    {
        // A normal end of stream and a read error both end the loop, and in either case
        // CONNECTION_LOST is queued last.
        Task.Run(async () =>
        {
            try
            {
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    queue.Enqueue(line);
                }
            }
            catch (Exception)
            {
            }
            queue.Enqueue(MultiEvent.CONNECTION_LOST.ToString());
        });
    }

    /// <summary>
    /// Needs a connection first, since writer is set only after a connection succeeds. For example,
    /// machine "m1" sends "LOGIN m1 GAME1 1".
    /// </summary>
    public void sendLogin(string gameCode, int version)
    {
        writer.WriteLine("LOGIN " + machine + " " + gameCode + " " + version);
    }

    void Update()
    {
        while (received != null && received.TryDequeue(out string line))
        {
            // The first word must name a MultiEvent, or Enum.Parse throws. "LOGIN_SUCCESS abc"
            // raises a LoginResponse with code "abc", "STATUS_CHANGED MATCHING_SUC" raises a
            // MachineStatus, and "CONNECTION_LOST" passes null as data.
            string[] message = line.Split(' ');
            MultiEvent e = Enum.Parse<MultiEvent>(message[0]);
            if (e == MultiEvent.LOGIN_SUCCESS)
            {
                Raise(e, new MultiplayerMSG.msg_system.LoginResponse { accessCode = message[1] });
            }
            else if (e == MultiEvent.STATUS_CHANGED)
            {
                Raise(e, new MultiplayerMSG.msg_system.MachineStatus { status = Enum.Parse<MultiplayerMSG.msg_system.MachineStatusCode>(message[1]) });
            }
            else
            {
                Raise(e, message.Length > 1 ? message[1] : null);
            }
        }
    }
}
