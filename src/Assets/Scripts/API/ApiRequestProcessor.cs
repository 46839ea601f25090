/*
 * Declares an empty processor class with only a parameterless constructor.
 */
namespace Assets.Scripts.API {
    public class ApiRequestProcessor {
        public ApiRequestProcessor() {
        }
    }
}
