// Stand-in for the game server's message catalogue: the proto ids and field numbers of every message the
// game sends through NetworkManager. The same numbers are in the game's Lua protocol helper
// (assets/lua/protocol/protocolhelper.lua, table Protos); the reply to a request carries the request's id.
namespace GameServer
{
    public static class Protocol
    {
        public const int PackageSign = 101;   // req: 1 channel, 2 sign                  rep: 1 res, 2 sign (repeated string)
        public const int GiftSwitch = 102;    // req: 1 channel                          rep: 1 res, 2 giftstate
        public const int CheckVersion = 103;  // req: 1 channel, 2 version (string)      rep: 1 res (extra 1 optional / 2 forced update)
        public const int SDKLogin = 104;      // req: 1 channel, 2 uin, 3 token, 4 extra, 5 app_data (bytes)
                                              // rep: 1 result (0 = ok), 2 result2 (string), 3 user_id
        public const int Register = 201;      // req: 1 name, 2 platform, 3 version      rep: 1 res, 2 userid
        public const int Login = 202;         // req: 1 userid, 2 version                rep: 1 res
        public const int RankList = 203;      // req: 1 userid, 2 score                  rep: 1 res, 2 myrank, 3 rank (repeated RankItem)
        public const int ServerTime = 204;    // req: (none)                             rep: 1 res, 2 time (unix seconds)
        public const int ChangeName = 205;    // req: 1 userid, 2 name                   rep: 1 res (extra 0 no role / 1 too long / 2 same name)
        public const int ReqBill = 301;       // req: 1 payid, 2 buynum, 3 fee (cents), 4 userid, 5 channel_id
                                              // rep: 1 res, 2 bill_id (string)
        public const int BillResult = 302;    // req: 1 bill_id (string), 2 channel_id   rep: 1 res

        // Result (res): 1 succeed (bool), 2 extra (int32)
        // RankItem:     1 rank, 2 name, 3 value

        public static string Name(int id)
        {
            switch (id)
            {
                case PackageSign: return "PackageSign";
                case GiftSwitch: return "GiftSwitch";
                case CheckVersion: return "CheckVersion";
                case SDKLogin: return "SDKLogin";
                case Register: return "Register";
                case Login: return "Login";
                case RankList: return "RankList";
                case ServerTime: return "ServerTime";
                case ChangeName: return "ChangeName";
                case ReqBill: return "ReqBill";
                case BillResult: return "BillResult";
                default: return "proto" + id;
            }
        }
    }
}
