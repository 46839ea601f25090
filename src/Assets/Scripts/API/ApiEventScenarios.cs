using System;
using System.Collections.Generic;

namespace Assets.Scripts.API {
    /// <summary>
    /// Handlers per event type for a request
    /// </summary>
    public class ApiEventScenarios : Dictionary<ApiEventTypes, Action<ApiEvent>> {
        /// <summary>
        /// A Timeout of 0 means no timeout. AddRequest still registers such scenarios as long as
        /// they hold at least one handler.
        /// </summary>
        public const float DEFAULT_TIMEOUT = 8f;

        /// <summary>
        /// timeout in seconds
        /// </summary>
        public float Timeout = DEFAULT_TIMEOUT;

        /// <summary>
        /// constructor
        /// </summary>
        public ApiEventScenarios(float timeout) {
            this.Timeout = timeout;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public ApiEventScenarios(bool hasTimeout = true) : this(hasTimeout ? DEFAULT_TIMEOUT : 0f) {
        }

        /// <summary>
        /// constructor with the handler of one event type
        /// </summary>
        public ApiEventScenarios(bool hasTimeout, ApiEventTypes type, Action<ApiEvent> handler) : this(hasTimeout) {
            // Dictionary.Add throws on a second handler for the same event type, so each type maps
            // to exactly one handler.
            this.Add(type, handler);
        }
    }
}
