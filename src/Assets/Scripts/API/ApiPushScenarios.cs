using System.Collections.Generic;

namespace Assets.Scripts.API {
    /// <summary>
    /// Handlers per pushed event type
    /// </summary>
    public class ApiPushScenarios : Dictionary<ApiEventTypes, ApiPushCallback> {
        /// <summary>
        /// constructor
        /// </summary>
        public ApiPushScenarios() {
        }
    }
}
