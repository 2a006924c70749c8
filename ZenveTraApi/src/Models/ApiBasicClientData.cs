using System.Linq;

namespace ZenveTraApi.Models
{
    public class ApiBasicClientData : ApiBasicClientDataNoId
    {
        /// <summary>
        /// unique encoder/device identificator. It is wiped from chinese tablet hexadecimal label sticked on the back/under-the-shell
        /// see the example: https://www.ifixit.com/Teardown/Samsung+Galaxy+Tab+3+T210+T211+s+T215+T217+WiFi+Tablet+Bottom+Charging+Port+Dock+Connector+Replacement/27626 
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Both strings start empty rather than null. An object that was never filled therefore
        /// reports a blank serial and name, which IsNullOrWhiteSpace checks detect.
        /// </summary>
        public ApiBasicClientData()
        {
            SerialNumber = string.Empty;
            DeviceName = string.Empty;
        }
    }
}
