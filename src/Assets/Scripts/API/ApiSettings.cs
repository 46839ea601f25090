/// <summary>
/// Api settings
/// </summary>
namespace Assets.Scripts.API {
    /// <summary>
    /// Address of the api server
    /// </summary>
    public class ApiSettings {
        /// <summary>
        /// get/set server ip address
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// get/set server port
        /// </summary>
        public int Port { get; set; }
    }
}
