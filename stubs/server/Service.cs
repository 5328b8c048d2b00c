// Stand-in for the web service the program talks to (accounts, contacts, messages, chat rooms
// and the long-poll push hook), which cannot be had here. One HttpListener on 127.0.0.1 serves
// every path the client uses (see shared/SERVER.md) from in-memory state; every reply is
// computed from that state. Usage: server [port]  (prints its address, serves until stopped).
// Tests start it in-process: new Service().Start(0) picks a free port and returns it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Service
    {
        class User
        {
            public string id, pin, email, nickname, status_msg = "";
            public int status;
            public long login_ts, logout_ts, pushed_msg, fetched;
            public JObject add;
            public List<string> contacts = new List<string>(), blocked = new List<string>(), rooms = new List<string>();
            public List<Entry> queue = new List<Entry>();
            public Dictionary<string, long> pushed_room = new Dictionary<string, long>();
        }
        class Room { public string name = ""; public List<string> members = new List<string>(); }
        class Entry { public long mid; public string room, from, json; }

        const int HookWait = 20000;
        readonly object gate = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        readonly List<Entry> stream = new List<Entry>();
        long mid;
        bool stopped;
        HttpListener listener;
        public int Port;

        public static void Main(string[] args)
        {
            var s = new Service();
            s.Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
            Console.WriteLine("http://127.0.0.1:" + s.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public int Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch { return; }
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return port;
        }

        public void Stop()
        {
            lock (gate) { stopped = true; Monitor.PulseAll(gate); }
            listener.Close();
        }

        void Serve(HttpListenerContext c)
        {
            try
            {
                string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var form = new Dictionary<string, string>();
                foreach (string pair in body.Split('&'))
                {
                    int i = pair.IndexOf('=');
                    if (i > 0) form[pair.Substring(0, i)] = Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
                }
                string reply = null;
                lock (gate)
                {
                    try { reply = Reply(Uri.UnescapeDataString(c.Request.Url.AbsolutePath), form); } catch { }
                    Monitor.PulseAll(gate); // wakes waiting push polls to look for news
                }
                if (reply == null) c.Response.StatusCode = 404;
                byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
                c.Response.ContentType = "application/json; charset=utf-8";
                c.Response.ContentLength64 = bytes.Length;
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
            catch { }
        }

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        static string J(object o) => JsonConvert.SerializeObject(o);
        static string Err(int n) => J(new { err = n });
        static string Sha1(string s) => string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
        static object Card(User u) => new { user_id = u.id, fullname = (string)u.add["fullname"] ?? "", city = (string)u.add["city"] ?? "" };
        static string Batch(long ref_mid, List<Entry> l) => J(new { ref_mid = (l.Count > 0 ? l.Last().mid : ref_mid).ToString(), json_msg = l.Select(e => e.json) });

        User Find(string id) { users.TryGetValue(id.ToLowerInvariant(), out User u); return u; }

        void Post(User me, string rid, JObject j)
        {
            j["from"] = me.id; j["room_id"] = rid; j["ts"] = Now;
            stream.Add(new Entry { mid = ++mid, room = rid, from = me.id, json = j.ToString(Formatting.None) });
        }

        // The push payload when the user has news not yet announced, else null.
        string News(User u)
        {
            if (u == null) return null;
            if (u.queue.Count > 0 && u.queue.Last().mid > u.pushed_msg)
            {
                u.pushed_msg = u.queue.Last().mid;
                return J(new { push = new { type = "msg" } });
            }
            Entry e = stream.FirstOrDefault(x => u.rooms.Contains(x.room) && x.from != u.id && x.mid > u.pushed_room[x.room]);
            if (e == null) return null;
            u.pushed_room[e.room] = stream.Where(x => x.room == e.room).Max(x => x.mid);
            return J(new { push = new { type = "room", room_id = e.room, room_svr = "127.0.0.1:" + Port } });
        }

        string Reply(string path, Dictionary<string, string> form)
        {
            string F(string k) => form.TryGetValue(k, out string v) ? v : "";
            string svr = "127.0.0.1:" + Port;
            User u;
            switch (path)
            {
                case "/service/index":
                    return J(new { status = 1 });
                case "/promgr/signup":
                    if (Find(F("userid")) != null) return Err(-2);
                    if (users.Values.Any(x => x.email == F("email"))) return Err(-9);
                    var add = JObject.Parse(F("add_json"));
                    if (!(add["birthday"] is JObject)) add["birthday"] = new JObject { ["year"] = "", ["month"] = 0, ["day"] = "" };
                    string nid = F("userid").ToLowerInvariant();
                    users[nid] = new User { id = nid, pin = Sha1(F("pincode")), email = F("email"), nickname = nid, add = add };
                    return Err(0);
                case "/promgr/resetpwd":
                    u = Find(F("userid"));
                    return Err(u != null && u.email == F("email") ? 0 : -1);
                case "/promgr/resend": // every account is active at once here
                    u = Find(F("userid"));
                    return Err(u != null && u.email == F("email") ? -3 : -1);
                case "/geosns/hook":
                    tokens.TryGetValue(F("ref_token"), out u);
                    DateTime until = DateTime.UtcNow.AddMilliseconds(HookWait);
                    string news;
                    while ((news = News(u)) == null && !stopped && DateTime.UtcNow < until)
                        Monitor.Wait(gate, until - DateTime.UtcNow);
                    return news ?? "";
            }
            int cut = path.LastIndexOf('/');
            string route = path.Substring(0, cut + 1), arg = path.Substring(cut + 1);
            if (route == "/promgr/login/")
            {
                u = Find(arg);
                if (u == null || u.pin != F("key").ToLowerInvariant()) return Err(-1);
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = u;
                return J(new
                {
                    err = 0, token, device_token = Guid.NewGuid().ToString("N"), cluster_domain = svr,
                    push_domain = "127.0.0.1", push_port = Port, u.nickname, u.status, u.status_msg,
                    u.login_ts, u.logout_ts, phone_ts = 0, google_connect = 0, live_connect = 0, add_json = u.add
                });
            }
            if (!tokens.TryGetValue(arg, out User me)) return Err(-2);
            long.TryParse(F("ref_mid"), out long ref_mid);
            switch (route)
            {
                case "/promgr/renew_profile/":
                    var p = (JObject)JObject.Parse(F("profile_json"))["profile_json"];
                    if (p["old_pincode"] != null)
                    {
                        if ((string)p["old_pincode"] != me.pin) return Err(-4);
                        if (((string)p["pincode"]).Length < 6) return Err(-3);
                        me.pin = Sha1((string)p["pincode"]);
                    }
                    if (p["nickname"] != null) me.nickname = (string)p["nickname"];
                    if (p["status_msg"] != null) me.status_msg = (string)p["status_msg"];
                    if (p["status"] != null) me.status = (int)p["status"];
                    if (p["login"] != null) me.login_ts = Now;
                    if (p["logout"] != null) me.logout_ts = Now;
                    if (p["additional"] is JObject a) me.add = a;
                    return Err(0);
                case "/promgr/list_contact/":
                    return J(new { active_user = me.contacts, block_user = me.blocked });
                case "/promgr/modify_contact/":
                    var results = new JArray();
                    int err = 0;
                    foreach (JProperty act in JObject.Parse(F("modi_json"))["modi_json"].Children<JProperty>())
                        foreach (string id in act.Value)
                        {
                            u = Find(id);
                            bool ok = u != null && u != me && (act.Name == "add" || me.contacts.Contains(u.id));
                            if (ok && act.Name == "add" && !me.contacts.Contains(u.id)) me.contacts.Add(u.id);
                            if (ok && act.Name == "del") { me.contacts.Remove(u.id); me.blocked.Remove(u.id); }
                            results.Add(new JObject { ["result"] = ok ? 1 : 0 });
                            if (!ok) err = -1;
                        }
                    return J(new { err, result_json = results });
                case "/promgr/blockswitch/":
                    string bid = F("user_id").ToLowerInvariant();
                    if (!me.contacts.Contains(bid)) return Err(-1);
                    if (!me.blocked.Remove(bid)) me.blocked.Add(bid);
                    return Err(0);
                case "/promgr/status/":
                case "/promgr/status_picture/":
                    var list = new JArray();
                    foreach (string id in JObject.Parse(F("userid_json"))["userid_json"])
                        if ((u = Find(id)) != null)
                            list.Add(route == "/promgr/status/"
                                ? JObject.FromObject(new { u.nickname, u.status, u.status_msg, u.login_ts, u.logout_ts, query_userid = u.id, loc = (object)null })
                                : new JObject { ["picture"] = (string)u.add["picture"] ?? "" });
                    return J(new { status_json = list });
                case "/promgr/search/":
                    string k = F("keyword").ToLowerInvariant();
                    return J(new { search_json = users.Values.Where(x => (x.id + "\n" + x.nickname + "\n" + x.add["fullname"]).ToLowerInvariant().Contains(k)).Select(Card) });
                case "/promgr/search_picture/":
                    u = Find(F("search_user_id"));
                    return J(new { picture = u == null ? "" : (string)u.add["picture"] ?? "" });
                case "/promgr/recommandation/":
                    return J(new { recmd_json = users.Values.Where(x => x != me && !me.contacts.Contains(x.id)).Select(Card) });
                case "/msgmgr/send/":
                    var msg = JObject.Parse(F("json_msg"));
                    msg["ts"] = Now;
                    msg["from"] = me.id;
                    foreach (string id in F("target_user_id").Split(':'))
                        Find(id)?.queue.Add(new Entry { mid = ++mid, from = me.id, json = msg.ToString(Formatting.None) });
                    return J(new { err = 0, ts = Now });
                case "/msgmgr/GET/": // ref_mid acknowledges everything up to it
                    me.queue.RemoveAll(e => e.mid <= ref_mid);
                    return Batch(ref_mid, me.queue.ToList());
                case "/roomdispatcher/dispatch/":
                    string rid = "room" + (rooms.Count + 1);
                    rooms[rid] = new Room();
                    return J(new { room_svr = svr, room_id = rid });
                case "/roomdispatcher/list_chatroom/":
                    return J(new { room_arr = me.rooms.Select(r => new { room_id = r, room_svr = svr }) });
                case "/chatmgr/fetch/": // as GET: ref_mid acknowledges, and what was acknowledged is not handed out again
                    me.fetched = Math.Max(me.fetched, ref_mid);
                    return Batch(ref_mid, stream.Where(e => e.mid > me.fetched && me.rooms.Contains(e.room)).ToList());
                case "/chatmgr/node/":
                    if (!rooms.TryGetValue(F("room_id"), out Room room)) return Err(-1);
                    string act2 = F("room_act");
                    if (act2 == "who")
                        return J(new { room_name = room.name, room_type = "group", room_pic = (string)null, room_user_id = room.members.Select(m => new { user_id = m }) });
                    if (act2 == "join" && !room.members.Contains(me.id))
                    {
                        room.members.Add(me.id);
                        me.rooms.Add(F("room_id"));
                        Post(me, F("room_id"), new JObject { ["type"] = "join" });
                        me.pushed_room[F("room_id")] = mid;
                        return Err(0);
                    }
                    if (!room.members.Contains(me.id)) return Err(-2);
                    switch (act2)
                    {
                        case "join":
                            return Err(0);
                        case "quit":
                            room.members.Remove(me.id);
                            me.rooms.Remove(F("room_id"));
                            Post(me, F("room_id"), new JObject { ["type"] = "quit" });
                            return Err(0);
                        case "setname":
                            var named = JObject.Parse(F("json_msg"));
                            room.name = (string)named["msg"]["text"];
                            Post(me, F("room_id"), named);
                            return Err(0);
                        case "speak":
                            Post(me, F("room_id"), JObject.Parse(F("json_msg")));
                            return J(new { err = 0, ts = Now });
                    }
                    break;
            }
            return null;
        }
    }
}
