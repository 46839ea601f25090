using Assets.Scripts.Scenes.Shared;
using System;
using UnityEngine;

/// <summary>
/// Scenarios for an api request
/// </summary>
namespace Assets.Scripts.API {
    public class ApiRequestScenarios {
        private float timeout;
        /// <summary>
        /// constructor
        /// </summary>
        public ApiRequestScenarios(ApiEvent request, ApiEventScenarios scenarios, float timeout = 5, Component target = null) {
            this.Request       = request;
            this.Scenarios     = scenarios;
            this.Target        = target;
            this.timeout       = timeout;
            // Timeout starts at DateTime.MaxValue and stays there until UpdateTimeout runs with a
            // positive timeout.
            this.Timeout       = DateTime.MaxValue;
        }

        /// <summary>
        /// get/set scene id
        /// </summary>
        public SceneIds SceneId { get; set; }

        /// <summary>
        /// get request
        /// </summary>
        public ApiEvent Request { get; private set; }

        /// <summary>
        /// get requested at
        /// </summary>
        public DateTime RequestedAt { get; private set; }

        /// <summary>
        /// get scenarios
        /// </summary>
        public ApiEventScenarios Scenarios { get; private set; }

        /// <summary>
        /// get timeout
        /// </summary>
        public DateTime Timeout { get; private set; }

        /// <summary>
        /// get target
        /// </summary>
        public Component Target { get; private set; }

        /// <summary>
        /// push timeout value
        /// </summary>
        public void UpdateTimeout() {
            this.RequestedAt = DateTime.Now;
            // Zero or negative seconds leave Timeout unchanged, because the private timeout is
            // fixed at construction.
            if (this.timeout > 0) {
                // With the default 5 seconds, a request stamped at time T gets a deadline of T
                // plus 5 seconds, in local time.
                this.Timeout = this.RequestedAt.AddSeconds(this.timeout);
            }
        }
    }
}
