/*
 * Wraps a SignalR hub client for the chat hub at a given address, falling back to SignalRAPI's
 * address and port. Received ReceiveMessage texts go into the static LastMessages buffer, shared
 * by every instance, and also raise OnReceivedMessage; GetLastMessages drains that buffer.
 * Starting, sending and reconnecting each wait at most Timeout milliseconds and record the outcome
 * in IsConnected, which ConnectAsync checks before trying again. Errors from sending or connecting
 * are raised through OnReceivedMessage rather than thrown.
 */
using Microsoft.AspNetCore.SignalR.Client;
using ElteTixCommon.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElteTixCommon.Services
{
    public class SignalRAPIService : ISignalRAPIService
    {
        public string GetLastTime()
        {
            // Formats the current clock time, not a stored start time.
            return "Start " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public List<string> GetLastMessages()
        {
            var returnValue = new List<string>();
            // The copy and clear happen under the same lock the receive handler takes, so each
            // message is handed out once.
            lock (LastMessages)
            {
                returnValue.AddRange(LastMessages);
                LastMessages.Clear();
            }
            return returnValue;
        }

        /// <summary>
        /// Static, so all instances share one buffer; the first constructor creates it.
        /// </summary>
        public static List<string> LastMessages;
        public event EventHandler<MessageEventArgs> OnReceivedMessage;
        public event EventHandler<MessageEventArgs> OnEnteredOrExited;
        public event EventHandler<MessageEventArgs> OnConnectionClosed;
        public HubConnection hubConnection;

        private bool IsConnected { get; set; }
        /// <summary>
        /// Milliseconds, read by the constructor's start wait and by each later send or connect, so
        /// a change after construction affects only those later calls.
        /// </summary>
        public int Timeout = 4000;

        public SignalRAPIService(string ip = null, int? port = null)
        {
            if (LastMessages is null)
            {
                LastMessages = new List<string>();

            }
            // Always null for a new instance, so each instance builds and starts its own
            // connection.
            if (hubConnection is null)
            {

                Init(ip ?? SignalRAPI.IPAddress, port ?? SignalRAPI.Port);
                var startTask = hubConnection.StartAsync();
                // The constructor blocks up to Timeout; a start that is unfinished, faulted or
                // cancelled by then leaves IsConnected false.
                if (Task.WhenAny(startTask, Task.Delay(Timeout)).Result == startTask && startTask.Status == TaskStatus.RanToCompletion)
                {
                    IsConnected = true;
                }
                else
                {
                    IsConnected = false;
                }
            }
        }

        public void Init(string ip, int port)
        {
            var url = $"http://{ip}:{port}/SignalRChat/chathub";
            hubConnection = new HubConnectionBuilder().WithUrl(url).Build();
            // After a close, a reconnect is tried.
            hubConnection.Closed += async (error) =>
            {
                // IsConnected is cleared first so that ConnectAsync does not return early.
                IsConnected = false;
                OnConnectionClosed?.Invoke(this, new MessageEventArgs("Connection closed..."));
                try
                {
                    await ConnectAsync();
                }
                catch (Exception)
                {
                    //Do nothing
                }
            };


            // Each message body is buffered for GetLastMessages and also raised together with its
            // user.
            hubConnection.On<string, string>("ReceiveMessage", (user, message) =>
            {
                lock (LastMessages) LastMessages.Add(message);
                OnReceivedMessage?.Invoke(this, new MessageEventArgs(user, message));
            });

            // Presence notices carry only text, so User is null in their event args.
            hubConnection.On<string>("EnteredOrLeft", (message) =>
            {
                OnEnteredOrExited?.Invoke(this, new MessageEventArgs(message));
            });
        }

        public async Task SendMessageAsync(string user, string message)
        {
            try
            {
                var sendTask = hubConnection.InvokeAsync("SendMessage", user, message);
                if (await Task.WhenAny(sendTask, Task.Delay(Timeout)) == sendTask)
                {
                    // A failed task throws here, to the catch below.
                    await sendTask;
                    IsConnected = true;
                }
                else
                {
                    IsConnected = false;
                }
            }
            catch (Exception ex)
            {
                // The error text is raised as a received message with no user.
                OnReceivedMessage?.Invoke(this, new MessageEventArgs(ex.Message));
            }
        }

        public async Task ConnectAsync()
        {
            // A connection already marked as up is not started again.
            if (IsConnected)
            {
                return;
            }

            try
            {
                var startTask = hubConnection.StartAsync();
                if (await Task.WhenAny(startTask, Task.Delay(Timeout)) == startTask)
                {
                    // A failed task throws here, to the catch below.
                    await startTask;
                    IsConnected = true;
                }
                else
                {
                    IsConnected = false;
                }
            }
            catch (Exception ex)
            {
                OnReceivedMessage?.Invoke(this, new MessageEventArgs(ex.Message));
            }
        }
    }
    /// <summary>
    /// Event payload; the one-argument constructor leaves User null.
    /// </summary>
    public class MessageEventArgs
    {
        public MessageEventArgs(string message)
        {
            Message = message;
        }
        public MessageEventArgs(string user, string message)
        {
            Message = message;
            User = user;
        }
        public string Message { get; }
        public string User { get; }
    }
}
