/*
 * Names one command by its enum value, its receiver list and its command name.
 */
using ElteTixCommon.Models.Enums;
using System.Collections.Generic;

namespace ElteTixCommon.Models
{
    public class CommandType
    {
        public ApiCommandsEnum ApiCommands { get; set; }
        public List<string> Receiver { get; set; }
        public string CommandName { get; set; }
    }
}
