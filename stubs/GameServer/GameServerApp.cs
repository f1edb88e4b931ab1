// Stand-in for the game's server: the paths NetworkManager calls, with users and scores kept in memory.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Builds the server. Every answer is JSON. Errors are carried, as NetworkManager reads them,
    /// in the HTTP status code: 955 = a parameter is missing or wrong, or the sign query pair does
    /// not match the body; 957 = not qualified (an event score for an event that is not the open
    /// one). 956 (bonus already got) has no path here that could produce it.
    /// </summary>
    public static class GameServerApp
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Shared with the game (NetworkConst.SignKey): sign = lowercase hex SHA-256 of body + key.
        /// </summary>
        public const string SignKey = "bsk-basketball-sign-key";

        private const int RequestParamError = 955;
        private const int NotQualifiedError = 957;
        private const int TopListSize = 30;
        private const int NearbyRange = 5;

        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            // The open event's title, description and rule: --event names a JSON file shaped as
            // src/Resources/Configs/EventInfoTest.json; the classic event by default.
            string eventFile = builder.Configuration["event"];
            JsonObject eventInfo = eventFile == null ? ClassicEvent() : JsonNode.Parse(File.ReadAllText(eventFile))["current_event"].AsObject();

            WebApplication app = builder.Build();
            GameStore store = new GameStore(eventInfo);

            // User name, SNS bind, AppsFlyer info and user info all post here (signed).
            app.MapPost("/user/{userId}", async (string userId, HttpRequest request) =>
            {
                SignedBody body = await ReadSignedBody(request);
                if (body.Error != null)
                {
                    return body.Error;
                }
                JsonObject user = store.UpdateUser(userId, body.Json);
                if (user == null)
                {
                    return Error(RequestParamError, "unknown user update");
                }
                return Json(new JsonObject { ["user"] = user });
            });

            app.MapGet("/tbc/game_event/event_feeds/{userId}", (string userId) =>
            {
                return Json(new JsonObject { ["current_event"] = store.CurrentEvent() });
            });

            app.MapGet("/tbc/game_event/leader_board/{userId}", (string userId, HttpRequest request) =>
            {
                string eventId = request.Query["event_id"];
                if (string.IsNullOrEmpty(eventId))
                {
                    return Error(RequestParamError, "event_id missing");
                }
                JsonObject board = store.EventLeaderboard(eventId, userId);
                if (board == null)
                {
                    return Error(RequestParamError, "unknown event_id");
                }
                return Json(board);
            });

            app.MapPost("/tbc/game_event/update_score/{userId}", async (string userId, HttpRequest request) =>
            {
                SignedBody body = await ReadSignedBody(request);
                if (body.Error != null)
                {
                    return body.Error;
                }
                string eventId = ReadString(body.Json, "event_id");
                int score;
                if (string.IsNullOrEmpty(eventId) || !TryReadInt(body.Json, "score", out score) || score < 0)
                {
                    return Error(RequestParamError, "event_id or score missing");
                }
                JsonObject answer = store.UpdateEventScore(eventId, userId, score);
                if (answer == null)
                {
                    return Error(NotQualifiedError, "event is not open");
                }
                return Json(answer);
            });

            app.MapPost("/tbc/leader_board/update_highest_score/{userId}", async (string userId, HttpRequest request) =>
            {
                SignedBody body = await ReadSignedBody(request);
                if (body.Error != null)
                {
                    return body.Error;
                }
                int score;
                if (!TryReadInt(body.Json, "score", out score) || score < 0)
                {
                    return Error(RequestParamError, "score missing");
                }
                return Json(new JsonObject { ["score_info"] = store.UpdateClassicScore(userId, score) });
            });

            app.MapGet("/tbc/leader_board/highest_score/{userId}", (string userId) =>
            {
                return Json(new JsonObject { ["score_info"] = store.WorldRecord() });
            });

            return app;
        }

        private static JsonObject ClassicEvent()
        {
            return new JsonObject
            {
                ["title"] = "Classic Challenge",
                ["desc"] = "Score as many points as you can in classic mode.",
                ["config"] = new JsonObject
                {
                    ["rule"] = new JsonObject
                    {
                        ["type"] = 1,
                        ["message"] = "Classic mode: the best score of the week wins."
                    }
                }
            };
        }

        private sealed class SignedBody
        {
            public JsonObject Json;
            public IResult Error;
        }

        /// <summary>
        /// Reads the body, checks its sign query pair and parses it as a JSON object.
        /// </summary>
        private static async Task<SignedBody> ReadSignedBody(HttpRequest request)
        {
            string text;
            using (StreamReader reader = new StreamReader(request.Body, Encoding.UTF8))
            {
                text = await reader.ReadToEndAsync();
            }
            string sign = request.Query["sign"];
            if (string.IsNullOrEmpty(sign) || !string.Equals(sign, Sign(text), StringComparison.OrdinalIgnoreCase))
            {
                return new SignedBody { Error = Error(RequestParamError, "bad sign") };
            }
            JsonObject json = null;
            try
            {
                json = JsonNode.Parse(text) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
            }
            if (json == null)
            {
                return new SignedBody { Error = Error(RequestParamError, "body is not a JSON object") };
            }
            return new SignedBody { Json = json };
        }

        private static string Sign(string body)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(body + SignKey));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private static IResult Json(JsonObject json)
        {
            return Results.Content(json.ToJsonString(), "application/json", Encoding.UTF8);
        }

        private static IResult Error(int code, string message)
        {
            JsonObject json = new JsonObject { ["code"] = code, ["message"] = message };
            return Results.Content(json.ToJsonString(), "application/json", Encoding.UTF8, code);
        }

        internal static string ReadString(JsonObject json, string key)
        {
            JsonValue value = json[key] as JsonValue;
            string text;
            return value != null && value.TryGetValue(out text) ? text : null;
        }

        internal static bool TryReadInt(JsonObject json, string key, out int number)
        {
            number = 0;
            JsonValue value = json[key] as JsonValue;
            if (value == null)
            {
                return false;
            }
            if (value.TryGetValue(out number))
            {
                return true;
            }
            string text;
            return value.TryGetValue(out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }

        private sealed class ScoreRecord
        {
            public string UserId;
            public int Score;
            public long UpdatedAt;
        }

        private sealed class UserRecord
        {
            public string UserId;
            public string UserName;
            public string Category;
            public string SnsPlatform;
        }

        private sealed class GameEvent
        {
            public string Id;
            public long Start;
            public long Deadline;
        }

        /// <summary>
        /// All state, behind one lock. One event is open at a time, with the given title,
        /// description and rule: it starts an hour before it is first asked for and ends a week
        /// after; once it has ended the next request opens a new one the same way.
        /// </summary>
        private sealed class GameStore
        {
            private readonly object sync = new object();
            private readonly JsonObject eventInfo;
            private readonly Dictionary<string, UserRecord> users = new Dictionary<string, UserRecord>();
            private readonly Dictionary<string, ScoreRecord> classicScores = new Dictionary<string, ScoreRecord>();
            private readonly Dictionary<string, GameEvent> events = new Dictionary<string, GameEvent>();
            private readonly Dictionary<string, Dictionary<string, ScoreRecord>> eventScores = new Dictionary<string, Dictionary<string, ScoreRecord>>();
            private GameEvent openEvent;

            public GameStore(JsonObject eventInfo)
            {
                this.eventInfo = eventInfo;
            }

            private static long Now
            {
                get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
            }

            public JsonObject UpdateUser(string userId, JsonObject body)
            {
                lock (sync)
                {
                    UserRecord user = User(userId);
                    string action = ReadString(body, "action");
                    if (action == "update_appsflyer_info")
                    {
                        // Accepted; nothing reads the AppsFlyer info back.
                    }
                    else if (action == "update_user")
                    {
                        JsonObject fields = body["user"] as JsonObject;
                        if (fields == null)
                        {
                            return null;
                        }
                        user.Category = ReadString(fields, "category") ?? user.Category;
                        user.UserName = ReadString(fields, "user_name") ?? user.UserName;
                    }
                    else if (action == null && ReadString(body, "user_name") != null)
                    {
                        user.UserName = ReadString(body, "user_name");
                    }
                    else if (action == null && ReadString(body, "auth_token") != null)
                    {
                        user.SnsPlatform = ReadString(body, "sns_platform");
                    }
                    else
                    {
                        return null;
                    }
                    JsonObject answer = new JsonObject { ["user_id"] = user.UserId };
                    if (user.UserName != null)
                    {
                        answer["user_name"] = user.UserName;
                    }
                    if (user.Category != null)
                    {
                        answer["category"] = user.Category;
                    }
                    if (user.SnsPlatform != null)
                    {
                        answer["sns_platform"] = user.SnsPlatform;
                    }
                    return answer;
                }
            }

            public JsonObject CurrentEvent()
            {
                lock (sync)
                {
                    GameEvent current = OpenEvent();
                    JsonNode rule = eventInfo["config"]["rule"];
                    return new JsonObject
                    {
                        ["event_id"] = current.Id,
                        ["title"] = eventInfo["title"].DeepClone(),
                        ["desc"] = eventInfo["desc"].DeepClone(),
                        ["status"] = "open",
                        ["config"] = new JsonObject
                        {
                            ["rule"] = new JsonObject
                            {
                                ["type"] = rule["type"].DeepClone(),
                                ["message"] = rule["message"].DeepClone()
                            }
                        },
                        ["start_timestamp"] = current.Start,
                        ["deadline_timestamp"] = current.Deadline
                    };
                }
            }

            /// <summary>
            /// Null when no event has that id.
            /// </summary>
            public JsonObject EventLeaderboard(string eventId, string userId)
            {
                lock (sync)
                {
                    OpenEvent();
                    GameEvent gameEvent;
                    if (!events.TryGetValue(eventId, out gameEvent))
                    {
                        return null;
                    }
                    List<ScoreRecord> ranked = Ranked(eventScores[eventId].Values);
                    JsonArray top = new JsonArray();
                    for (int i = 0; i < ranked.Count && i < TopListSize; i++)
                    {
                        top.Add(Item(ranked[i], i + 1));
                    }
                    JsonArray nearby = new JsonArray();
                    int index = ranked.FindIndex(record => record.UserId == userId);
                    if (index >= 0)
                    {
                        int last = Math.Min(ranked.Count - 1, index + NearbyRange);
                        for (int i = Math.Max(0, index - NearbyRange); i <= last; i++)
                        {
                            nearby.Add(Item(ranked[i], i + 1));
                        }
                    }
                    long lastUpdate = ranked.Count == 0 ? gameEvent.Start : ranked.Max(record => record.UpdatedAt);
                    return new JsonObject
                    {
                        ["event_id"] = eventId,
                        ["top_list"] = top,
                        ["nearby_list"] = nearby,
                        ["total_player_count"] = ranked.Count,
                        ["last_update_timestamp"] = lastUpdate
                    };
                }
            }

            /// <summary>
            /// Keeps the user's best score in the open event; null when eventId is not the open event.
            /// </summary>
            public JsonObject UpdateEventScore(string eventId, string userId, int score)
            {
                lock (sync)
                {
                    GameEvent current = OpenEvent();
                    if (current.Id != eventId)
                    {
                        return null;
                    }
                    User(userId);
                    Dictionary<string, ScoreRecord> scores = eventScores[eventId];
                    ScoreRecord best = KeepBest(scores, userId, score);
                    int rank = Ranked(scores.Values).IndexOf(best) + 1;
                    return new JsonObject
                    {
                        ["event_id"] = eventId,
                        ["user_id"] = userId,
                        ["score"] = best.Score,
                        ["rank"] = rank
                    };
                }
            }

            /// <summary>
            /// Keeps the user's best classic score and answers it.
            /// </summary>
            public JsonObject UpdateClassicScore(string userId, int score)
            {
                lock (sync)
                {
                    User(userId);
                    ScoreRecord best = KeepBest(classicScores, userId, score);
                    return new JsonObject { ["user_id"] = userId, ["score"] = best.Score };
                }
            }

            /// <summary>
            /// The best classic score of all users (score 0 while there is none).
            /// </summary>
            public JsonObject WorldRecord()
            {
                lock (sync)
                {
                    List<ScoreRecord> ranked = Ranked(classicScores.Values);
                    if (ranked.Count == 0)
                    {
                        return new JsonObject { ["score"] = 0 };
                    }
                    JsonObject record = new JsonObject { ["user_id"] = ranked[0].UserId };
                    AddName(record, ranked[0].UserId);
                    record["score"] = ranked[0].Score;
                    return record;
                }
            }

            private GameEvent OpenEvent()
            {
                long now = Now;
                if (openEvent == null || now > openEvent.Deadline)
                {
                    long start = now - (long)TimeSpan.FromHours(1).TotalMilliseconds;
                    openEvent = new GameEvent
                    {
                        Id = "event_" + start.ToString(CultureInfo.InvariantCulture),
                        Start = start,
                        Deadline = now + (long)TimeSpan.FromDays(7).TotalMilliseconds
                    };
                    events[openEvent.Id] = openEvent;
                    eventScores[openEvent.Id] = new Dictionary<string, ScoreRecord>();
                }
                return openEvent;
            }

            private UserRecord User(string userId)
            {
                UserRecord user;
                if (!users.TryGetValue(userId, out user))
                {
                    user = new UserRecord { UserId = userId };
                    users[userId] = user;
                }
                return user;
            }

            private static ScoreRecord KeepBest(Dictionary<string, ScoreRecord> scores, string userId, int score)
            {
                ScoreRecord record;
                if (!scores.TryGetValue(userId, out record))
                {
                    record = new ScoreRecord { UserId = userId, Score = score, UpdatedAt = Now };
                    scores[userId] = record;
                }
                else if (score > record.Score)
                {
                    record.Score = score;
                    record.UpdatedAt = Now;
                }
                return record;
            }

            /// <summary>
            /// Highest score first; on a tie, who reached it first.
            /// </summary>
            private static List<ScoreRecord> Ranked(IEnumerable<ScoreRecord> records)
            {
                return records
                    .OrderByDescending(record => record.Score)
                    .ThenBy(record => record.UpdatedAt)
                    .ThenBy(record => record.UserId, StringComparer.Ordinal)
                    .ToList();
            }

            /// <summary>
            /// A leaderboard item; user_name only when the user has set one, so the game falls
            /// back to a name made from the id.
            /// </summary>
            private JsonObject Item(ScoreRecord record, int rank)
            {
                JsonObject item = new JsonObject { ["user_id"] = record.UserId };
                AddName(item, record.UserId);
                item["rank"] = rank;
                item["score_number_part"] = record.Score.ToString(CultureInfo.InvariantCulture);
                return item;
            }

            private void AddName(JsonObject item, string userId)
            {
                UserRecord user;
                if (users.TryGetValue(userId, out user) && !string.IsNullOrEmpty(user.UserName))
                {
                    item["user_name"] = user.UserName;
                }
            }
        }
    }
}
