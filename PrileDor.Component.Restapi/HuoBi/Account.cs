namespace PrileDor.Component.Restapi.HuoBi
{
    /// <summary>
    /// One entry of the account list (GET /v1/account/accounts): its id, type ("spot", "margin",
    /// ...) and state ("working" or "lock").
    /// </summary>
    public class Account
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public string State { get; set; }
    }
}
