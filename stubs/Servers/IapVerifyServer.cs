// Stand-in for the game's IAP verify server (ZGameConfig.IAP_VERIFY_SERVER; ZHttpManager posts to
// <base>/verify and <base>/infor). It is a licence server with no store credentials, so it refuses
// every receipt: each reply carries content.error.
namespace StandIn.Servers
{
    public static class IapVerifyServer
    {
        public static StandInServer Start()
        {
            return new StandInServer((path, body) =>
                "{\"content\":{\"error\":\"receipt refused (" + path + "): this server cannot check receipts with the store\"}}");
        }
    }
}
