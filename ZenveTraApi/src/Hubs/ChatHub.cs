/*
 * SignalR hub whose SendMessage passes each message through MessageAnalysis in order. A
 * device-list reply and a device-in-use reply are broadcast to all clients when they are
 * non-empty. Device status or operation messages are processed without any broadcast of their own.
 * Finally, the original message is broadcast to everyone.
 */
using ZenveTraApi.Models;
using ZenveTraApi.Repository;
using ElteTixCommon.Models;
using ElteTixCommon.Services;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Threading.Tasks;

namespace ZenveTraApi.Hubs
{
    public class ChatHub : Hub
    {
        /// <summary>
        /// SignalR creates a hub instance per invocation, so a new MessageAnalysis is made for each
        /// call and keeps nothing between messages.
        /// </summary>
        MessageAnalysis messageAnalysis = new MessageAnalysis();

        public async Task SendMessage(string userSender, string message)
        {
            
            var retDevices = await messageAnalysis.AnalyzeMessageGetDeviceList(userSender, message);
            if (!string.IsNullOrEmpty(retDevices))
                await Clients.All.SendAsync("ReceiveMessage", userSender, retDevices);

            var usingDevice = await messageAnalysis.AnalyzeMessageGetIsUserUsingDevice(userSender, message);
            if (!string.IsNullOrEmpty(usingDevice))
                await Clients.All.SendAsync("ReceiveMessage", userSender, usingDevice);

            //... Analyze device messages to transform into DB. These messages are not supposed to be send back
            await messageAnalysis.AnalyzeMessageFromDevice_DeviceStatusOrDeviceOperation(userSender, message);

            await Clients.All.SendAsync("ReceiveMessage", userSender, message);
        }
    }
}
