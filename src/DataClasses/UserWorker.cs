namespace Simulator.DataClasses
{
    /// <summary>
    /// The signed-in user of the comments service; no sign-in exists, so App.user stays unset.
    /// </summary>
    public class UserWorker
    {
        public UserAccount user { get; set; }

        public class UserAccount
        {
            public string id { get; set; }
        }
    }
}
