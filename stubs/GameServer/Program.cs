// Stand-in for the login server and the game server: one console program that listens on the
// login gateway (port 2001, address from the client's Config/ServerConfig) and on a game gateway
// port (GAME_GATEWAY_PORT, default 2002) through the client's own network library. It keeps
// accounts and roles in memory and answers each request with the reply built from it and that
// state. Typed commands:
//   push <opcode> <json>   sends that opcode's message (protobuf JSON) to the connected clients
//   quit                   stops the server
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

EngineLoop.Init();
var kServer = new GameServerStandIn();
kServer.Start(GameServerStandIn.ConfigAddress(), int.TryParse(Environment.GetEnvironmentVariable("GAME_GATEWAY_PORT"), out int iPort) ? iPort : 2002);

var kInput = new BlockingCollection<string>();
new Thread(() =>
{
    string kLine;
    while ((kLine = Console.ReadLine()) != null)
        kInput.Add(kLine);
}) { IsBackground = true }.Start();

while (true)
{
    while (kInput.TryTake(out string kLine))
    {
        if (kLine.Trim() == "quit")
        {
            kServer.Stop();
            return;
        }
        Console.WriteLine(kServer.Command(kLine));
    }
    EngineLoop.RunFrame(0.01f);
    Thread.Sleep(10);
}
