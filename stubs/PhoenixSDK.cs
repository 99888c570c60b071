// Stand-in for the maker's SDK (lobby and account service). The lobby hands back the machine server
// at machineHost:machinePort and starts it in-process when nothing listens there yet, so two programs
// on this machine meet on one. Purchases: none unless a test adds its game to paidNoAds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace CaldeZa
{
    public class LoobyDataResult
    {
        public string host;
        public int port;
        /// <summary>The machine the lobby allocated: "QUICK" or "HOST", the game code and the version.</summary>
        public string machine;
    }

    public class PhoenixSDK : MonoBehaviour
    {
        public string machineHost = "127.0.0.1";
        public int machinePort = 7700;
        public float uploadSeconds = 2;
        public HashSet<int> paidNoAds = new HashSet<int>();
        public byte[] cloudSave;

        public void CreateMachineRequest(string gameCode, string version, Action<LoobyDataResult> onResult, Action<int, string> onError) =>
            MachineRequest("HOST", gameCode, version, onResult, onError);

        public void QuickJoinMachineRequest(string gameCode, string version, Action<LoobyDataResult> onResult, Action<int, string> onError) =>
            MachineRequest("QUICK", gameCode, version, onResult, onError);

        void MachineRequest(string mode, string gameCode, string version, Action<LoobyDataResult> onResult, Action<int, string> onError)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                onError(-1, "_DIALOG_NO_INTERNET_CONTENT");
                return;
            }
            try
            {
                MachineServer.EnsureRunning(machineHost, machinePort);
            }
            catch (Exception e)
            {
                onError(e is SocketException s ? s.ErrorCode : -1, null);
                return;
            }
            onResult(new LoobyDataResult { host = machineHost, port = machinePort, machine = mode + ":" + gameCode + ":" + version });
        }

        public bool IsNoAdsPaid(int indexGame) => paidNoAds.Contains(indexGame);

        public void UploadSave(byte[] data, Action onDone, Action onError) => StartCoroutine(Upload(data, onDone, onError));

        IEnumerator Upload(byte[] data, Action onDone, Action onError)
        {
            yield return new WaitForSeconds(uploadSeconds);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                onError();
                yield break;
            }
            cloudSave = data;
            onDone();
        }
    }

    /// <summary>
    /// The machine server, a line a message: a login for the machine's game gets an access code, others
    /// fail; two quick-join players of one game are matched.
    /// </summary>
    static class MachineServer
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, List<StreamWriter>> waiting = new Dictionary<string, List<StreamWriter>>();
        static readonly Random random = new Random();

        public static void EnsureRunning(string host, int port)
        {
            try
            {
                using (new TcpClient(host, port)) return;
            }
            catch (SocketException)
            {
            }
            var listener = new TcpListener(IPAddress.Parse(host), port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true) Serve(await listener.AcceptTcpClientAsync());
            });
        }

        static async void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream());
            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            List<StreamWriter> quickMachine = null;
            try
            {
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    string[] login = line.Split(' ');
                    string[] machine = login[1].Split(':');
                    lock (gate)
                    {
                        if (machine[1] != login[2] || machine[2] != login[3])
                        {
                            writer.WriteLine("LOGIN_FAILED _MESSAGE_MULTI_VERSION_MISMATCH");
                            continue;
                        }
                        writer.WriteLine("LOGIN_SUCCESS " + random.Next(100000, 1000000));
                        if (machine[0] != "QUICK") continue;
                        if (!waiting.TryGetValue(login[1], out quickMachine)) waiting[login[1]] = quickMachine = new List<StreamWriter>();
                        quickMachine.Add(writer);
                        if (quickMachine.Count < 2) continue;
                        foreach (StreamWriter player in quickMachine) player.WriteLine("STATUS_CHANGED MATCHING_SUC");
                        quickMachine.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (gate) quickMachine?.Remove(writer);
            client.Close();
        }
    }
}
