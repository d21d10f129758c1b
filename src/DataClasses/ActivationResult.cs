using System.Collections.Generic;

namespace Simulator.DataClasses
{
    public class ActivationResult
    {
        public enum ActivationResultCode
        {
            Activated,
            NoResponse,
            DeviceAlreadyUsed,
            /// <summary>
            /// The key is in use on other devices; Details lists them.
            /// </summary>
            DetailsAvailable = DeviceAlreadyUsed,
            /// <summary>
            /// Numbering resumes after the alias, so this is DeviceAlreadyUsed + 1. Two names share
            /// one value, so ToString on that value may give either name.
            /// </summary>
            NoActivationsLeft,
            SubscriptionNotFound,
            Blocked,
            Expired,
            Unknown,
        }

        public bool IsSuccess { get; private set; }
        public ActivationResultCode Code { get; private set; }
        public List<DeviceInfo> Details { get; private set; }

        public static ActivationResult Succeeded()
        {
            return new ActivationResult { IsSuccess = true, Code = ActivationResultCode.Activated };
        }

        public static ActivationResult Failed(ActivationResultCode code, List<DeviceInfo> details = null)
        {
            // A failure always carries a non-null Details list, while a success leaves it null.
            return new ActivationResult { IsSuccess = false, Code = code, Details = details ?? new List<DeviceInfo>() };
        }
    }
}
