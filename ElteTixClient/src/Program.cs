/*
 * Joins the command-line arguments into one message, sends it through a SignalR connection to
 * localhost port 5000, and appends the outcome to a size-capped log file. With no arguments
 * nothing is sent or logged; only the start and end lines print. Connection and send errors are
 * caught and logged instead of propagating out of Main.
 */
using ElteTixCommon.Services;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ElteTix.Client
{
    class Program
    {
        static async Task Main(string[] args)
        {
            string appName=AppDomain.CurrentDomain.FriendlyName;
            Console.WriteLine("Start "+appName);
            if (args.Length > 0)
                await SendMessage(appName,string.Join(" ",args)); 
            Console.WriteLine("End " + appName);
        }
        static async Task SendMessage(string sender,string msg)
        {
            try
            {
                var signalR = new SignalRAPIService("localhost", 5000);
                await signalR.ConnectAsync();
                // The connect call can return without a live connection, so the state check sends
                // that case to a NoConnect log entry.
                if (signalR.hubConnection.State == HubConnectionState.Connected)
                {
                    await signalR.SendMessageAsync(sender, msg);
                    SaveLogLine("Success: " + msg);
                }
                else
                    SaveLogLine("NoConnect: " + msg);
            }
            catch (Exception ex) {
                SaveLogLine("Error: " + ex.Message);
            }
        }
       
        static void SaveLogLine(string msg)
        {
            string logFile = AppDomain.CurrentDomain.FriendlyName + ".Logs.txt";
            try
            {
                // Once the log passes 50000 bytes it is deleted, so the file starts over with only
                // this new line.
                if (File.Exists(logFile))
                    if (new FileInfo(logFile).Length > 50000)
                        File.Delete(logFile);
                File.AppendAllText(logFile, $"{DateTime.Now} => {msg}{Environment.NewLine}");
            }
            catch (Exception) { }
        }
    }
}
