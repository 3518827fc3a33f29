/*
 * Polls a condition while running engine frames and returns whether it held before the timeout.
 * For runs frames for a fixed time, and FreeEndPoint picks an unused loopback port.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Runs engine frames (and so the network callbacks) until a condition holds.
/// </summary>
public static class Pump
{
    public static bool Until(Func<bool> kCondition, int iTimeoutMs = 5000)
    {
        EngineLoop.Init();
        var kClock = Stopwatch.StartNew();
        while (!kCondition())
        {
            if (kClock.ElapsedMilliseconds > iTimeoutMs)
                return false;
            // Each pass runs one 16 ms frame, so posted network callbacks execute, then sleeps 2
            // ms.
            EngineLoop.RunFrame(0.016f);
            System.Threading.Thread.Sleep(2);
        }
        return true;
    }

    /// <summary>
    /// The condition never holds, so frames run for iMs and the false result is discarded.
    /// </summary>
    public static void For(int iMs) => Until(() => false, iMs);

    public static IPEndPoint FreeEndPoint()
    {
        // Port 0 lets the OS choose a free port, which is read back after Start and released by
        // Stop.
        var kListener = new TcpListener(IPAddress.Loopback, 0);
        kListener.Start();
        var kEndPoint = (IPEndPoint)kListener.LocalEndpoint;
        kListener.Stop();
        return kEndPoint;
    }
}
