// Stand-in for the GameSparks Unity SDK's GameSparks.Core (GSData, typed requests and responses) and its connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameSparks.Core
{
    [JsonConverter(typeof(GSDataWriter))]
    public class GSData
    {
        private readonly Dictionary<string, object> data;

        public GSData() : this(new Dictionary<string, object>())
        { }

        public GSData(IDictionary<string, object> data)
        {
            this.data = new Dictionary<string, object>(data);
        }

        public IDictionary<string, object> BaseData { get { return data; } }
        public string JSON { get { return JsonConvert.SerializeObject(data); } }
        public object this[string key] { set { data[key] = value; } }

        public bool ContainsKey(string key) => data.ContainsKey(key);
        public T GetData<T>(string key) => Get(key) == null ? default(T) : Get(key) is T value ? value : (T)Convert.ChangeType(Get(key), typeof(T));
        public GSData GetGSData(string key) => Get(key) as GSData;
        public string GetString(string key) => Get(key) as string;
        public int? GetInt(string key) => Get(key) == null ? (int?)null : Convert.ToInt32(Get(key));
        public long? GetLong(string key) => Get(key) == null ? (long?)null : Convert.ToInt64(Get(key));
        public List<string> GetStringList(string key) => (Get(key) as List<object>)?.Select(o => Convert.ToString(o)).ToList();
        public List<float> GetFloatList(string key) => (Get(key) as List<object>)?.Select(o => Convert.ToSingle(o)).ToList();
        internal IEnumerable<GSData> GetList(string key) => ((List<object>)Get(key)).OfType<GSData>();

        private object Get(string key) => data.TryGetValue(key, out var value) ? value : null;

        // Objects become GSData, arrays List<object>, whole numbers long; date-like strings stay strings.
        internal static GSData Parse(string json) => (GSData)FromToken(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));

        private static object FromToken(JToken token) => token is JObject o ? new GSData(o.Properties().ToDictionary(p => p.Name, p => FromToken(p.Value)))
            : token is JArray a ? a.Select(FromToken).ToList() : ((JValue)token).Value;
    }

    internal class GSDataWriter : JsonConverter
    {
        public override bool CanRead => false;
        public override bool CanConvert(Type type) => typeof(GSData).IsAssignableFrom(type);
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => serializer.Serialize(writer, ((GSData)value).BaseData);
        public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer) => throw new NotSupportedException();
    }

    public class GSRequestData : GSData
    {
        public GSRequestData()
        { }

        public GSRequestData(IDictionary<string, object> data) : base(data)
        { }
    }

    public class GSTypedRequest<IN, OUT>
        where IN : GSTypedRequest<IN, OUT>
        where OUT : GSTypedResponse
    {
        protected GSTypedRequest()
        {
            JSONData["@class"] = "." + GetType().Name;
        }

        public GSRequestData JSONData { get; } = new GSRequestData();
        public string JSONString { get { return JSONData.JSON; } }

        protected IN Set(string key, object value)
        {
            JSONData[key] = value;
            return (IN)this;
        }

        // A reply with errors goes to failure; either arrives on a later frame.
        public void Send(Action<OUT> success, Action<OUT> failure, int timeoutSeconds)
        {
            GameSparksConnection.Send(JSONString, reply =>
            {
                var response = (OUT)Activator.CreateInstance(typeof(OUT), GSData.Parse(reply));
                (response.HasErrors ? failure : success)?.Invoke(response);
            });
        }
    }

    public class GSTypedResponse
    {
        public GSTypedResponse(GSData data)
        {
            BaseData = data;
        }

        public GSData BaseData { get; }
        public bool HasErrors { get { return BaseData.ContainsKey("error"); } }
        public GSData Errors { get { return BaseData.GetGSData("error"); } }
        public string JSONString { get { return BaseData.JSON; } }
        public GSData ScriptData { get { return BaseData.GetGSData("scriptData"); } }
    }

    // Hidden persistent driver: hands request text to the server stand-in and delivers each reply on a later frame.
    internal class GameSparksConnection : MonoBehaviour
    {
        private static GameSparksConnection instance;
        private readonly StandInServer server = new StandInServer();
        private readonly Queue<(float sent, string reply, Action<string> deliver)> pending = new Queue<(float, string, Action<string>)>();

        /// <summary>
        /// Replies come from the in-process StandInServer, not from the GameSparks service over the
        /// network. With the environment variable GAMESPARKS_OFFLINE set to 1, every request gets a
        /// connection error reply instead.
        /// </summary>
        internal static void Send(string request, Action<string> deliver)
        {
            if (instance == null)
            {
                var go = new GameObject("GameSparks");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<GameSparksConnection>();
            }

            var reply = Environment.GetEnvironmentVariable("GAMESPARKS_OFFLINE") == "1" ? "{\"error\":{\"connection\":\"offline\"}}" : instance.server.Handle(request);
            instance.pending.Enqueue((Time.realtimeSinceStartup, reply, deliver));
        }

        private void Update()
        {
            while (pending.Count > 0 && pending.Peek().sent < Time.realtimeSinceStartup)
            {
                var item = pending.Dequeue();
                item.deliver(item.reply);
            }
        }
    }
}

namespace GameSparks.Platforms
{
    public interface IGameSparksTimer
    { }
}
