/*
 * Starts the app by applying default settings and running Form1 on an STA thread.
 */
using System;

namespace WebTesterPlaywright
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
         ApplicationConfiguration.Initialize();
        Application.Run(new Form1());
       }
    }
}
