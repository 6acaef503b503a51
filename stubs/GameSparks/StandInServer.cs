// Stand-in for the game's GameSparks cloud server: in-process, answers request JSON text with reply JSON text.
// State (players, profiles, goods, scores) lives in <persistentDataPath>/gamesparks-server.json;
// catalogue, title data, new-player defaults and the existing leaderboard come from server-content.json.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GameSparks
{
    public class StandInServer
    {
        private static JObject content;
        private string userId;
        private JObject players;

        private static JObject Content => content ?? (content = Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server-content.json"))));
        private static string StatePath => Path.Combine(Application.persistentDataPath, "gamesparks-server.json");
        private JObject Player => userId == null ? null : (JObject)players[userId];
        private JObject Profile => (JObject)Player["profile"];

        public string Handle(string requestJson)
        {
            var request = Parse(requestJson);
            // State is read from the file before every request and written back after it, even
            // when the request failed, where the GameSparks service keeps this data on its own
            // servers.
            var state = File.Exists(StatePath) ? Parse(File.ReadAllText(StatePath)) : new JObject { ["players"] = new JObject() };
            players = (JObject)state["players"];
            var type = (string)request["@class"];
            var reply = type == ".DeviceAuthenticationRequest" || type == ".GooglePlayConnectRequest" ? Authenticate(request, type)
                : Player == null ? Error("authentication", "NOTAUTHORIZED") : Answer(request, type);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(StatePath, state.ToString(Formatting.None));
            return reply.ToString(Formatting.None);
        }

        private JObject Authenticate(JObject request, string type)
        {
            var key = type == ".DeviceAuthenticationRequest" ? "deviceId" : "googleId";
            var value = (string)request["deviceId"];
            if (key == "googleId")
            {
                // The sign-in stand-in hands out codes "gpg-auth:" + Google player id.
                var code = (string)request["code"] ?? string.Empty;
                if (!code.StartsWith("gpg-auth:"))
                {
                    return Error("code", "NOTAUTHORIZED");
                }
                value = code.Substring("gpg-auth:".Length);
            }
            if (string.IsNullOrEmpty(value))
            {
                return Error(key, "REQUIRED");
            }

            var id = players.Properties().FirstOrDefault(p => (string)p.Value[key] == value)?.Name;
            if (id == null)
            {
                // A new Google account is linked to the signed-in player when that one has none yet.
                id = key == "googleId" && Player != null && Player["googleId"] == null ? userId : NewPlayer((string)request["displayName"]);
                players[id][key] = value;
            }
            userId = id;
            return new JObject { ["userId"] = id, ["displayName"] = Profile["displayName"] };
        }

        private string NewPlayer(string displayName)
        {
            var profile = (JObject)Content["newPlayer"].DeepClone();
            profile["displayName"] = displayName ?? "Guest";
            var id = Guid.NewGuid().ToString("N").Substring(0, 24);
            players[id] = new JObject { ["profile"] = profile, ["goods"] = new JObject() };
            return id;
        }

        private JObject Answer(JObject request, string type)
        {
            switch (type)
            {
                case ".AccountDetailsRequest":
                    return new JObject
                    {
                        ["displayName"] = Profile["displayName"], ["currency1"] = Profile["coins"], ["currency2"] = Profile["diamonds"],
                        ["virtualGoods"] = Player["goods"], ["scriptData"] = new JObject { ["PlayerData"] = Profile }
                    };
                case ".LogEventRequest":
                    return LogEvent(request);
                case ".ListVirtualGoodsRequest":
                    return new JObject { ["virtualGoods"] = Content["virtualGoods"] };
                case ".BuyVirtualGoodsRequest":
                    return Buy(request);
                case ".GooglePlayBuyGoodsRequest":
                    return BuyFromGooglePlay(request);
                case ".LeaderboardDataRequest":
                    return Leaderboard(request);
            }
            return Error("@class", "UNKNOWN_REQUEST");
        }

        private JObject LogEvent(JObject request)
        {
            switch ((string)request["eventKey"])
            {
                case "PROFILE_UPDATE":
                    Player["profile"] = request["updateData"];
                    return new JObject();
                case "SCORE_EVNT":
                    var score = (long)request["SCORE"];
                    if (Player["score"] == null || score > (long)Player["score"])
                    {
                        Player["score"] = score;
                        Player["when"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm'Z'");
                    }
                    return new JObject();
                case "GET_ALL_TITLE_DATA":
                    return new JObject { ["scriptData"] = new JObject { ["TitleData"] = Content["titleData"] } };
            }
            return Error("eventKey", "INVALID");
        }

        // Pays the good's cost in the given currency (1 coins, 2 gems) from the stored profile; coin packs give their currency1Cost in coins.
        private JObject Buy(JObject request)
        {
            var good = Good("shortCode", (string)request["shortCode"]);
            var currency = (int?)request["currencyType"] ?? 0;
            var cost = (long?)good?["currency" + currency + "Cost"];
            if (cost == null)
            {
                return Error(good == null ? "shortCode" : "currencyType", "INVALID");
            }

            var quantity = (long?)request["quantity"] ?? 1;
            var field = currency == 1 ? "coins" : "diamonds";
            if ((long)Profile[field] < cost * quantity)
            {
                return Error("currency" + currency, "INSUFFICIENT_FUNDS");
            }

            Profile[field] = (long)Profile[field] - cost * quantity;
            if (((string)good["tags"]).Contains("coinpack"))
            {
                Profile["coins"] = (long)Profile["coins"] + (long)good["currency1Cost"] * quantity;
            }
            return Grant(good, quantity);
        }

        // Only a receipt the billing stand-in issued is valid; platform goods give their currency2Cost in gems.
        private JObject BuyFromGooglePlay(JObject request)
        {
            // GameSparks itself checks this signature with the game's Google Play public key.
            if (!StandInBilling.IsIssued((string)request["signature"]))
            {
                return Error("verificationError", 1);
            }

            var good = Good("googlePlayProductId", (string)Parse((string)request["signedData"])["productId"]);
            if (good == null)
            {
                return Error("verificationError", 5);
            }

            Profile["diamonds"] = (long)Profile["diamonds"] + ((long?)good["currency2Cost"] ?? 0);
            return Grant(good, 1);
        }

        private JObject Grant(JToken good, long quantity)
        {
            var shortCode = (string)good["shortCode"];
            Player["goods"][shortCode] = ((long?)Player["goods"][shortCode] ?? 0) + quantity;
            if (((string)good["tags"]).Contains("removead"))
            {
                Profile["adsRemoved"] = true;
            }
            return new JObject
            {
                ["boughtItems"] = new JArray(new JObject { ["shortCode"] = shortCode, ["quantity"] = quantity }),
                ["scriptData"] = new JObject { ["PlayerData"] = Profile }
            };
        }

        // The existing players are generated from the content's compact spec; real players join with their best score.
        private JObject Leaderboard(JObject request)
        {
            if ((string)request["leaderboardShortCode"] != "GlobalLeaderboard")
            {
                return Error("leaderboardShortCode", "INVALID");
            }

            var spec = Content["leaderboard"];
            var names = spec["names"].Values<string>().ToList();
            // With names [A, B] and count 5, the entries are lb0000 A, lb0001 B, lb0002 A2, lb0003
            // B2 and lb0004 A3, scoring topScore minus 0 to 4 times scoreStep.
            var entries = Enumerable.Range(0, (int)spec["count"])
                .Select(i => (id: "lb" + i.ToString("D4"), name: names[i % names.Count] + (i < names.Count ? "" : (i / names.Count + 1).ToString()),
                    score: (long)spec["topScore"] - i * (long)spec["scoreStep"], when: (string)spec["when"]))
                .Concat(players.Properties().Where(p => p.Value["score"] != null)
                    .Select(p => (id: p.Name, name: (string)p.Value["profile"]["displayName"], score: (long)p.Value["score"], when: (string)p.Value["when"])))
                .OrderByDescending(e => e.score).ToList();

            int offset = (int?)request["offset"] ?? 0, count = (int?)request["entryCount"] ?? 100;
            var page = Enumerable.Range(offset, Math.Max(0, Math.Min(count, entries.Count - offset))).ToList();
            var me = entries.FindIndex(e => e.id == userId);
            Func<int, JObject> row = i => new JObject { ["rank"] = i + 1, ["userId"] = entries[i].id, ["userName"] = entries[i].name, ["when"] = entries[i].when, ["SCORE"] = entries[i].score };

            var playerDatas = new JObject();
            foreach (var i in me < 0 ? page : page.Append(me))
            {
                playerDatas[entries[i].id] = new JObject { ["playerDisplayName"] = entries[i].name, ["score"] = entries[i].score };
            }
            var scriptData = new JObject { ["PlayerDatas"] = playerDatas, ["LeaderboardLength"] = entries.Count };
            if (me >= 0)
            {
                scriptData["CurrentPlayerEntry"] = row(me);
            }
            return new JObject { ["leaderboardShortCode"] = "GlobalLeaderboard", ["data"] = new JArray(page.Select(row)), ["scriptData"] = scriptData };
        }

        private static JToken Good(string key, string value) => Content["virtualGoods"].FirstOrDefault(g => (string)g[key] == value);

        private static JObject Error(string key, JToken value) => new JObject { ["error"] = new JObject { [key] = value } };

        private static JObject Parse(string json) => JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
    }
}
