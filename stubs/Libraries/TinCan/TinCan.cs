// Stand-in for TinCan.NET (xAPI): Agent, Activity, Verb, Result, Context, Statement and their parts, each with
// ToJObject/ToJSON giving the xAPI JSON shape and a constructor that reads that JSON back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TinCan
{
    public abstract class JsonModel
    {
        public abstract JObject ToJObject();
        public string ToJSON(bool pretty = false) => ToJObject().ToString(pretty ? Formatting.Indented : Formatting.None);

        protected static JObject Parse(string json) => JObject.Parse(json);
        protected static void Put(JObject o, string key, JToken value) { if (value != null && value.Type != JTokenType.Null && !(value is JValue v && v.Value == null)) o[key] = value; }
        protected static void Put(JObject o, string key, JsonModel value) { if (value != null) o[key] = value.ToJObject(); }
    }

    public interface StatementTarget
    {
        string ObjectType { get; }
        JObject ToJObject();
    }

    public class LanguageMap : JsonModel
    {
        private readonly Dictionary<string, string> map = new Dictionary<string, string>();

        public LanguageMap() { }
        public LanguageMap(Dictionary<string, string> values) { foreach (var kv in values) map[kv.Key] = kv.Value; }
        public LanguageMap(JObject o) { foreach (var p in o.Properties()) map[p.Name] = (string)p.Value; }

        public void Add(string lang, string value) => map[lang] = value;
        public bool isEmpty() => map.Count == 0;
        public IReadOnlyDictionary<string, string> Values => map;
        public override JObject ToJObject() => new JObject(map.Select(kv => new JProperty(kv.Key, kv.Value)));
    }

    public class Extensions : JsonModel
    {
        private readonly Dictionary<Uri, JToken> map = new Dictionary<Uri, JToken>();

        public Extensions() { }
        public Extensions(JObject o) { foreach (var p in o.Properties()) map[new Uri(p.Name)] = p.Value; }

        public void Add(Uri key, JToken value) => map[key] = value;
        public void Add(string key, JToken value) => map[new Uri(key)] = value;
        public bool isEmpty() => map.Count == 0;
        public JToken this[Uri key] => map.TryGetValue(key, out var v) ? v : null;
        public override JObject ToJObject() => new JObject(map.Select(kv => new JProperty(kv.Key.ToString(), kv.Value)));
    }

    public class Verb : JsonModel
    {
        public Uri id;
        public LanguageMap display;

        public Verb() { }
        public Verb(Uri uri) { id = uri; }
        public Verb(string uri) { id = new Uri(uri); }
        public Verb(JObject o)
        {
            if (o["id"] != null) id = new Uri((string)o["id"]);
            if (o["display"] is JObject d) display = new LanguageMap(d);
        }

        public override JObject ToJObject()
        {
            var o = new JObject();
            Put(o, "id", id?.ToString());
            if (display != null && !display.isEmpty()) Put(o, "display", display);
            return o;
        }
    }

    public class AgentAccount : JsonModel
    {
        public Uri homePage;
        public string name;

        public AgentAccount() { }
        public AgentAccount(Uri homePage, string name) { this.homePage = homePage; this.name = name; }
        public AgentAccount(JObject o)
        {
            if (o["homePage"] != null) homePage = new Uri((string)o["homePage"]);
            name = (string)o["name"];
        }

        public override JObject ToJObject()
        {
            var o = new JObject();
            Put(o, "homePage", homePage?.ToString());
            Put(o, "name", name);
            return o;
        }
    }

    public class Agent : JsonModel, StatementTarget
    {
        public const string OBJECT_TYPE = "Agent";
        public virtual string ObjectType => OBJECT_TYPE;

        public string name;
        public string mbox;
        public string mbox_sha1sum;
        public string openid;
        public AgentAccount account;

        public Agent() { }
        public Agent(string json) : this(Parse(json)) { }
        public Agent(JObject o)
        {
            name = (string)o["name"];
            mbox = (string)o["mbox"];
            mbox_sha1sum = (string)o["mbox_sha1sum"];
            openid = (string)o["openid"];
            if (o["account"] is JObject a) account = new AgentAccount(a);
        }

        public override JObject ToJObject()
        {
            var o = new JObject { ["objectType"] = ObjectType };
            Put(o, "name", name);
            Put(o, "mbox", mbox);
            Put(o, "mbox_sha1sum", mbox_sha1sum);
            Put(o, "openid", openid);
            Put(o, "account", account);
            return o;
        }
    }

    /// <summary>
    /// Only type, moreInfo, name, description and extensions are read and written. TinCan.NET's
    /// definition also carries interactionType, correctResponsesPattern, choices, scale, source,
    /// target and steps, which are dropped here when JSON is read.
    /// </summary>
    public class ActivityDefinition : JsonModel
    {
        public Uri type;
        public Uri moreInfo;
        public LanguageMap name;
        public LanguageMap description;
        public Extensions extensions;

        public ActivityDefinition() { }
        public ActivityDefinition(JObject o)
        {
            if (o["type"] != null) type = new Uri((string)o["type"]);
            if (o["moreInfo"] != null) moreInfo = new Uri((string)o["moreInfo"]);
            if (o["name"] is JObject n) name = new LanguageMap(n);
            if (o["description"] is JObject d) description = new LanguageMap(d);
            if (o["extensions"] is JObject e) extensions = new Extensions(e);
        }

        public override JObject ToJObject()
        {
            var o = new JObject();
            Put(o, "type", type?.ToString());
            Put(o, "moreInfo", moreInfo?.ToString());
            if (name != null && !name.isEmpty()) Put(o, "name", name);
            if (description != null && !description.isEmpty()) Put(o, "description", description);
            if (extensions != null && !extensions.isEmpty()) Put(o, "extensions", extensions);
            return o;
        }
    }

    public class Activity : JsonModel, StatementTarget
    {
        public const string OBJECT_TYPE = "Activity";
        public string ObjectType => OBJECT_TYPE;

        public string id;
        public ActivityDefinition definition;

        public Activity() { }
        public Activity(string json) : this(Parse(json)) { }
        public Activity(JObject o)
        {
            id = (string)o["id"];
            if (o["definition"] is JObject d) definition = new ActivityDefinition(d);
        }

        public override JObject ToJObject()
        {
            var o = new JObject { ["objectType"] = ObjectType };
            Put(o, "id", id);
            Put(o, "definition", definition);
            return o;
        }
    }

    public class Score : JsonModel
    {
        public double? scaled;
        public double? raw;
        public double? min;
        public double? max;

        public Score() { }
        public Score(JObject o)
        {
            scaled = (double?)o["scaled"];
            raw = (double?)o["raw"];
            min = (double?)o["min"];
            max = (double?)o["max"];
        }

        public override JObject ToJObject()
        {
            var o = new JObject();
            Put(o, "scaled", scaled);
            Put(o, "raw", raw);
            Put(o, "min", min);
            Put(o, "max", max);
            return o;
        }
    }

    public class Result : JsonModel
    {
        public bool? completion;
        public bool? success;
        public string response;
        public TimeSpan? duration;
        public Score score;
        public Extensions extensions;

        public Result() { }
        public Result(JObject o)
        {
            completion = (bool?)o["completion"];
            success = (bool?)o["success"];
            response = (string)o["response"];
            if (o["duration"] != null) duration = System.Xml.XmlConvert.ToTimeSpan((string)o["duration"]);
            if (o["score"] is JObject s) score = new Score(s);
            if (o["extensions"] is JObject e) extensions = new Extensions(e);
        }

        public override JObject ToJObject()
        {
            var o = new JObject();
            Put(o, "completion", completion);
            Put(o, "success", success);
            Put(o, "response", response);
            if (duration.HasValue) o["duration"] = System.Xml.XmlConvert.ToString(duration.Value);
            Put(o, "score", score);
            if (extensions != null && !extensions.isEmpty()) Put(o, "extensions", extensions);
            return o;
        }
    }

    /// <summary>
    /// Only registration, instructor, revision, platform, language and extensions are kept.
    /// TinCan.NET's Context also holds contextActivities, team and statement, which are lost here
    /// when JSON is read and written back.
    /// </summary>
    public class Context : JsonModel
    {
        public Guid? registration;
        public Agent instructor;
        public string revision;
        public string platform;
        public string language;
        public Extensions extensions;

        public Context() { }
        public Context(JObject o)
        {
            if (o["registration"] != null) registration = Guid.Parse((string)o["registration"]);
            if (o["instructor"] is JObject i) instructor = new Agent(i);
            revision = (string)o["revision"];
            platform = (string)o["platform"];
            language = (string)o["language"];
            if (o["extensions"] is JObject e) extensions = new Extensions(e);
        }

        public override JObject ToJObject()
        {
            var o = new JObject();
            Put(o, "registration", registration?.ToString());
            Put(o, "instructor", instructor);
            Put(o, "revision", revision);
            Put(o, "platform", platform);
            Put(o, "language", language);
            if (extensions != null && !extensions.isEmpty()) Put(o, "extensions", extensions);
            return o;
        }
    }

    public class Statement : JsonModel
    {
        public Guid? id;
        public Agent actor;
        public Verb verb;
        public StatementTarget target;
        public Result result;
        public Context context;
        public DateTime? timestamp;
        public DateTime? stored;
        public Agent authority;
        public string version;

        public Statement() { }
        public Statement(string json) : this(Parse(json)) { }
        public Statement(JObject o)
        {
            if (o["id"] != null) id = Guid.Parse((string)o["id"]);
            if (o["actor"] is JObject a) actor = new Agent(a);
            if (o["verb"] is JObject v) verb = new Verb(v);
            // Any object whose objectType is not "Agent" becomes an Activity here, including a
            // Group, StatementRef or SubStatement. TinCan.NET builds the matching target type for
            // each of those.
            if (o["object"] is JObject t)
                target = (string)t["objectType"] == Agent.OBJECT_TYPE ? new Agent(t) : (StatementTarget)new Activity(t);
            if (o["result"] is JObject r) result = new Result(r);
            if (o["context"] is JObject c) context = new Context(c);
            timestamp = Time(o["timestamp"]);
            stored = Time(o["stored"]);
            if (o["authority"] is JObject au) authority = new Agent(au);
            version = (string)o["version"];
        }

        public override JObject ToJObject()
        {
            var o = new JObject();
            Put(o, "id", id?.ToString());
            Put(o, "actor", actor);
            Put(o, "verb", verb);
            if (target != null) o["object"] = target.ToJObject();
            Put(o, "result", result);
            Put(o, "context", context);
            Put(o, "timestamp", timestamp?.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
            Put(o, "stored", stored?.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
            Put(o, "authority", authority);
            Put(o, "version", version);
            return o;
        }

        private static DateTime? Time(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null) return null;
            if (t.Type == JTokenType.Date) return ((DateTime)t).ToUniversalTime();
            return DateTime.Parse((string)t, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
