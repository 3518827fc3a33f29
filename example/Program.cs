// The engine's part, short: builds the scene objects, starts the client's scripts, runs frames at
// about 60 a second and delivers typed lines as the player's input:
//   click <object name>           presses a button (or switches a toggle on)
//   input <object name> <text>    types text into an input field
//   quit                          (or the end of input) quits the application
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

EngineLoop.Init();
var kApp = new GameObject("App");
var kCanvas = new GameObject("Canvas");
kCanvas.transform.SetParent(kApp.transform);
foreach (UI_LAYOUT kLayout in Enum.GetValues(typeof(UI_LAYOUT)))
    new GameObject("Root_" + (int)kLayout).transform.SetParent(kCanvas.transform);

var kInput = new BlockingCollection<string>();
new Thread(() =>
{
    string kLine;
    while ((kLine = Console.ReadLine()) != null)
        kInput.Add(kLine);
    kInput.Add("quit");
}) { IsBackground = true }.Start();

Launch.Start();
var kClock = Stopwatch.StartNew();
double fLast = 0;
while (true)
{
    while (kInput.TryTake(out string kLine))
    {
        string[] kWords = kLine.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (kWords.Length == 0)
            continue;
        if (kWords[0] == "quit")
        {
            Launch.OnApplicationQuit();
            return;
        }
        GameObject kTarget = kWords.Length > 1 ? GameObject.Find(kWords[1]) : null;
        if (kTarget == null)
            Console.WriteLine("no such object: " + kLine);
        else if (kWords[0] == "click" && kTarget.GetComponent<Button>() != null)
            kTarget.GetComponent<Button>().onClick.Invoke();
        else if (kWords[0] == "click" && kTarget.GetComponent<Toggle>() != null)
            kTarget.GetComponent<Toggle>().isOn = true;
        else if (kWords[0] == "input" && kTarget.GetComponent<InputField>() != null)
            kTarget.GetComponent<InputField>().text = kWords.Length > 2 ? kWords[2] : "";
        else
            Console.WriteLine("not understood: " + kLine);
    }
    double fNow = kClock.Elapsed.TotalSeconds;
    EngineLoop.RunFrame((float)(fNow - fLast));
    fLast = fNow;
    Thread.Sleep(16);
}
