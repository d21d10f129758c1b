/*
 * Serializes a feedback message to JSON, posts it to a fixed endpoint, and returns whether the
 * post succeeded.
 */
using System;
using System.Windows;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.Properties;

namespace Simulator.ServiceClasses
{
    public class FeedbackSender
    {
        public static bool SendFeedback(FeedbackMessage feedback)
        {
            var body = JsonConvert.SerializeObject(feedback);
            try
            {
                var result = HttpPoster.PostRequest(StringHelpers.DecryptAes(@"hxG5Pak6M/ap11Jrq+7jBFKy2dxYoW2/sRbjzHK7TAC3p2p18O4Fb9pQa6bebxxw9ZZB7LO8Xz7quJ4WgUSdvQ=="), body);
                // Only HTTP 200 counts as sent. Any other status, or an exception from the post,
                // yields false.
                if (200 == result.StatusCode)
                    return true;
            }
            catch (Exception) { }

            return false;
        }
    }
}
