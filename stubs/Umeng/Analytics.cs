// Stand-in for Umeng's analytics plug-in (Umeng.Analytics), written from the game's calls:
// analytics are a service that is not rebuilt, so it says on standard output what it was asked to do.
using System;

namespace Umeng
{
    public static class Analytics
    {
        public static void Start() => Console.WriteLine("[Umeng] analytics started");

        public static void SetLogEnabled(bool value) => Console.WriteLine("[Umeng] log " + (value ? "enabled" : "disabled"));
    }
}
