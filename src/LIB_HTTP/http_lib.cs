/*
 * Wraps a remote messaging and location service as a set of blocking HTTP POST helpers. Every
 * request goes through get_http_data, and an empty string from it is the common failure signal
 * that callers test. get_id_login must run first: it stores the static id_token, cluster_domain
 * and profile cache, and the other calls add id_token to their URLs and read those fields.
 * Outgoing calls build nested JObject payloads, turn them into form fields with to_post_data, and
 * return either the raw reply or one field taken from it. msg_get and get_chatroom_fetch poll for
 * incoming messages in a loop and record how far they got in instance fields, so the next poll can
 * carry on from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Threading;

namespace LIB_HTTP
{
    /// <summary>
    /// Holds both static state shared by every instance (token, hosts, profile cache) and
    /// per-instance state (login_id and the poll cursors), so several instances share one login
    /// token but each has its own cursors.
    /// </summary>
    public class http_lib
    {
        #region data
        /// <summary>
        /// One direct message as parsed by msg_get; every field starts as "", only text is set for
        /// chat, only lat/lon for sendloc, and ts stays "" for arrive messages.
        /// </summary>
        public class msg_data
        {
            public string type = "";
            public string from = "";
            public string text = "";
            public string lat = "";
            public string lon = "";
            public string json_msg = "";
            public string mid = "";
            public string ts = "";
        }

        public class ts_return
        {
            public string years = "";
            public string month = "";
            public string day = "";
            public string hour = "";
            public string min = "";
            public string sec = "";
        }
        /// <summary>
        /// One chatroom message as parsed by get_chatroom_fetch; room_svr is copied from the
        /// caller's argument rather than read from the reply.
        /// </summary>
        public class msg_data_chatroom
        {
            public string type = "";
            public string from = "";
            public string text = "";
            public string lat = "";
            public string lon = "";
            public string json_msg = "";
            public string mid = "";
            public string ts = "";
            public string room_id = "";
            public string room_svr = "";
        }
        /// <summary>
        /// Identifies a room by id and the host serving it; an empty room_id is how
        /// get_chatroom_add reports failure, and get_chatroom_add_n checks for it.
        /// </summary>
        public class list_room
        {
            public string room_id = "";
            public string room_svr = "";
        }
        /// <summary>
        /// Result of get_chatroom_who; an empty room_type marks a failed or unparsable reply, while
        /// room_user_id may already hold some ids when parsing stops partway.
        /// </summary>
        public class chatroom_who_data
        {
            public string room_name = "";
            public string room_type = "";
            public string room_pic = "";
            public List<string> room_user_id = new List<string>();
        }
        /// <summary>
        /// Result of get_list_contact; the two arrays stay null and the counts stay 0 when the
        /// request fails or the reply cannot be parsed, so callers must check before use.
        /// </summary>
        public class user_list
        {
            public Newtonsoft.Json.Linq.JArray active_user;
            public Newtonsoft.Json.Linq.JArray block_user;
            public int active_user_all = 0;
            public int block_user_all = 0;
        }
        /// <summary>
        /// One suggested user returned by get_recommandation, with its three fields read straight
        /// from each entry of recmd_json.
        /// </summary>
        public class recommandation
        {
            public string user_id = "";
            public string fullname = "";
            public string city = "";
        }
        /// <summary>
        /// Result of get_status for a single user; on a failed request the timestamps are "0",
        /// status is 0 and the strings are empty.
        /// </summary>
        public class user_status
        {
            public string status_msg;
            public string nickname;
            public int status;
            public string login_ts;
            public string logout_ts;
            public string lat;
            public string lon;
            public string ts;
            public string query_userid;
        }
        /// <summary>
        /// Sent as HTTP Basic credentials by get_http_data on every request, including the login
        /// itself.
        /// </summary>
        public static String SOLVIRIO_USERNAME = "YOUR_API_USER";//检查授权的用户名和密码
        public static String SOLVIRIO_PASSWORD = "YOUR_API_KEY";
        /// <summary>
        /// Scheme prefix added both to the fixed service URLs and to the room_svr and
        /// cluster_domain host names that the server returns.
        /// </summary>
        public static String url_way = "https://";
        public static String SOLVIRIO_URL = url_way + "api.locator.example";
        public static String SOLVIRIO_CHAT_URL = url_way + "chatapi.locator.example";
        /// <summary>
        /// Paths ending in "/" get id_token (or, for login, the username) appended directly;
        /// SERVICE, RESEND, RESETPWD and SIGNUP are called with no token.
        /// </summary>
        public const string SOLVIRIO_SERVICE = "/service/index";//服务是否正常
        public const string SOLVIRIO_LOGIN = "/promgr/login/";       
        public const string SOLVIRIO_SEARCH = "/promgr/search/";
        public const string SOLVIRIO_SEARCH_PICTURE = "/promgr/search_picture/";
        public const string SOLVIRIO_STATUS_PICTURE = "/promgr/status_picture/";
        public const string SOLVIRIO_LIST_CONTACT = "/promgr/list_contact/";
        public const string SOLVIRIO_RESEND = "/promgr/resend";
        public const string SOLVIRIO_BLOCKSWITCH = "/promgr/blockswitch/";
        public const string SOLVIRIO_RESETPWD = "/promgr/resetpwd";
        public const string SOLVIRIO_SIGNUP = "/promgr/signup";
        public const string SOLVIRIO_STATUS = "/promgr/status/";
        public const string SOLVIRIO_RECOMMANDATION = "/promgr/recommandation/";
        public const string SOLVIRIO_MODIFY_CONTACT = "/promgr/modify_contact/";
        public const string SOLVIRIO_RENEW_PROFILE = "/promgr/renew_profile/";
        /// <summary>
        /// SEND is posted to SOLVIRIO_URL for direct messages and invites; GET is posted to the
        /// cluster_domain host by msg_get.
        /// </summary>
        const string SOLVIRIO_SEND = "/msgmgr/send/";
        const string SOLVIRIO_GET = "/msgmgr/GET/";        
        /// <summary>
        /// dispatch and list_chatroom go to SOLVIRIO_CHAT_URL, while node and fetch go to the host
        /// named by a room's room_svr.
        /// </summary>
        const string SOLVIRIO_dispatch = "/roomdispatcher/dispatch/";
        const string SOLVIRIO_list_chatroom = "/roomdispatcher/list_chatroom/";
        const string SOLVIRIO_node = "/chatmgr/node/";
        const string SOLVIRIO_fetch = "/chatmgr/fetch/";
        /// <summary>
        /// Empty until get_id_login succeeds; static, so one login serves every instance, and every
        /// authenticated URL appends it verbatim.
        /// </summary>
        public static String id_token = "";//LOGIN后产生的ID TOKEN
        /// <summary>
        /// Set by get_id_login to the username before the request is made, and written as the
        /// "from" field of every outgoing message.
        /// </summary>
        public string login_id = "";
        /// <summary>
        /// Filled from the login reply; nothing else in this class reads the push host or port.
        /// </summary>
        public static string push_domain = "";
        public static string push_port = "";
        /// <summary>
        /// Host that msg_get polls; it stays empty until a successful login sets it.
        /// </summary>
        public static string cluster_domain = "";
        /// <summary>
        /// Profile cache filled by get_id_login and updated by get_renew_info and
        /// get_renew_picture; birthday_month is kept in the local form, one more than the value on
        /// the wire.
        /// </summary>
        public static string fullname = "";
        public static string city = "";
        public static string birthday_year = "";
        public static string birthday_month = "";
        public static string birthday_day = "";
        public static string picture = "";
        public static string phone_no = "";
        #endregion
        #region make chatroom
        /// <summary>
        /// Sends a room invite to one user through the direct-message SEND endpoint rather than the
        /// room host; the room's host travels inside msg as roomHost, and the raw reply is
        /// returned.
        /// </summary>
        public string get_chatroom_invite(string id, string room_svr, string room_id)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("target_user_id", id);//用户ID
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "invite"));//发送料形式
            jObject1.Add(new JProperty("reply", "0"));//回复是否加入
            jObject1.Add(new JProperty("room_id", room_id));
            jObject1.Add(new JProperty("from", login_id));
            jObject2.Add(new JProperty("roomHost", room_svr));//键:值
            jObject1.Add(new JProperty("msg", jObject2));
            postData.Add("json_msg", jObject1.ToString());

            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEND + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Pulls all pending messages for a room host, starting after ref_mid_o, by posting
        /// repeatedly until the server has nothing newer. Each reply has a ref_mid cursor and a
        /// json_msg array, and messages are collected across pages. ref_mid_fetch is updated only
        /// when the loop stops on the length check or an unchanged cursor.
        /// </summary>
        public List<msg_data_chatroom> get_chatroom_fetch(string room_svr, string ref_mid_o)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            List<msg_data_chatroom> msg_arr = new List<msg_data_chatroom>();
            //发送HTTP请求，获取返回数据
            string target_ref_mid = "";
            string msg = "";
            // Each pass requests one page; the cursor moves forward at the bottom of the loop, so
            // the loop only stops through one of the return branches.
            while (true)
            {
                // Dictionary.Add throws on a duplicate key, which is why postData is cleared at
                // the end of every pass.
                postData.Add("ref_mid", ref_mid_o);//下载讯息的唯一ID
                msg = get_http_data(url_way + room_svr + SOLVIRIO_fetch + id_token, to_post_data(postData));
                // An empty reply (network failure or non-OK status) returns what has been gathered
                // without touching ref_mid_fetch.
                if (msg == "")
                {
                    return msg_arr;
                }
                JObject jo = JObject.Parse(msg);
                JToken jsontemp;
                jo.TryGetValue("ref_mid", out jsontemp);
                target_ref_mid = jsontemp.ToString();

                // A reply of exactly 43 characters ends the loop, and its ref_mid is saved as the
                // new fetch cursor.
                if (msg.Length == 43)
                {
                    ref_mid_fetch = target_ref_mid;
                    return msg_arr;
                }

                // When the server echoes back the same cursor there is nothing newer, so the
                // cursor is saved and the collected list returned.
                if (target_ref_mid == ref_mid_o)
                {
                    ref_mid_fetch = target_ref_mid;
                    return msg_arr;
                }

                jo.TryGetValue("json_msg", out jsontemp);
                // json_msg is an array whose items are JSON text strings, so each one is parsed
                // again into its own object.
                JArray ja_msg = JArray.Parse(jsontemp.ToString());
                foreach (string s in ja_msg)
                {
                    JObject jo_tmp = JObject.Parse(s);
                    msg_data_chatroom msg_content = new msg_data_chatroom();
                    msg_content.room_svr = room_svr;
                    msg_content.json_msg = Newtonsoft.Json.JsonConvert.SerializeObject(jo_tmp);
                    // mid is stamped with ref_mid_fetch as it stood before this call ends, not
                    // with the page's new cursor.
                    msg_content.mid = ref_mid_fetch;
                    jo_tmp.TryGetValue("type", out jsontemp);
                    msg_content.type = jsontemp.ToString();
                    jo_tmp.TryGetValue("from", out jsontemp);
                    msg_content.from = jsontemp.ToString();
                    jo_tmp.TryGetValue("ts", out jsontemp);
                    msg_content.ts = jsontemp.ToString();
                    jo_tmp.TryGetValue("room_id", out jsontemp);
                    msg_content.room_id = jsontemp.ToString();
                    jo_tmp.TryGetValue("msg", out jsontemp);
                    msg_content.room_svr = room_svr;
                    msg_content.json_msg = Newtonsoft.Json.JsonConvert.SerializeObject(jo_tmp);
                    msg_content.mid = ref_mid_fetch;
                    jo_tmp.TryGetValue("type", out jsontemp);
                    msg_content.type = jsontemp.ToString();
                    jo_tmp.TryGetValue("from", out jsontemp);
                    msg_content.from = jsontemp.ToString();
                    jo_tmp.TryGetValue("ts", out jsontemp);
                    msg_content.ts = jsontemp.ToString();
                    jo_tmp.TryGetValue("room_id", out jsontemp);
                    msg_content.room_id = jsontemp.ToString();
                    jo_tmp.TryGetValue("msg", out jsontemp);
                        // Only these six types are added to the result; a message of any other
                        // type is parsed and then dropped.
                        if (msg_content.type == "chat")
                        {
                            // For chat and changeroomname, msg is an object whose text field holds
                            // the shown text.
                            JObject jo_tmp2 = JObject.Parse(jsontemp.ToString());
                            jo_tmp2.TryGetValue("text", out jsontemp);
                            msg_content.text = jsontemp.ToString();
                            msg_arr.Add(msg_content);
                        }
                        else if (msg_content.type == "sendloc")
                        {
                            // For sendloc, lat and lon are kept as the strings found in msg, with
                            // no numeric conversion.
                            JObject jo_tmp2 = JObject.Parse(jsontemp.ToString());
                            jo_tmp2.TryGetValue("lat", out jsontemp);
                            msg_content.lat = jsontemp.ToString();
                            jo_tmp2.TryGetValue("lon", out jsontemp);
                            msg_content.lon = jsontemp.ToString();
                            msg_arr.Add(msg_content);
                        }
                        else if (msg_content.type == "photo")
                        {
                            // Photo, join and quit entries keep their payload only in json_msg; no
                            // extra field is pulled out.
                            msg_arr.Add(msg_content);
                        }
                        else if (msg_content.type == "join")
                        {
                            msg_arr.Add(msg_content);
                        }
                        else if (msg_content.type == "quit")
                        {
                            msg_arr.Add(msg_content);
                        }
                        else if (msg_content.type == "changeroomname")
                        {
                            JObject jo_tmp2 = JObject.Parse(jsontemp.ToString());
                            jo_tmp2.TryGetValue("text", out jsontemp);
                            msg_content.text = jsontemp.ToString();
                            msg_arr.Add(msg_content);
                        }
                    }
                // Clearing lets the next pass Add ref_mid again, and moving ref_mid_o forward
                // makes the equality check above detect the end.
                postData.Clear();
                ref_mid_o = target_ref_mid;
            }
        }
        /// <summary>
        /// Renames a room by posting room_act setname to the room's node endpoint, with a
        /// changeroomname message carrying the new name; the raw reply is returned.
        /// </summary>
        public string get_chatroom_rename(string room_svr,string room_id,string new_name)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   

            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "changeroomname"));//发送料形式
            jObject1.Add(new JProperty("action", "changeroomname"));
            jObject1.Add(new JProperty("reply", "0"));//回复是否加入
            jObject1.Add(new JProperty("room_id", room_id));
            jObject1.Add(new JProperty("from", login_id));
            jObject2.Add(new JProperty("text", new_name));
            jObject1.Add(new JProperty("msg", jObject2));
            postData.Add("json_msg",jObject1.ToString());
            // The node endpoint chooses its action from room_act; this class uses setname, speak,
            // who, join and quit.
            postData.Add("room_act", "setname");
            postData.Add("room_id",room_id);
            string ss = get_http_data(url_way+room_svr + SOLVIRIO_node + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Posts a photo message to a room and returns the server's ts on success, or "" on an
        /// empty reply, err "-2", a missing key or unparsable JSON.
        /// </summary>
        public string get_chatroom_speak_pic(string room_svr, string room_id,string pic_str)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "photo"));//发送料形式
            jObject1.Add(new JProperty("reply", "0"));//回复是否加入
            jObject1.Add(new JProperty("room_id",room_id));
            jObject1.Add(new JProperty("from", login_id));
            jObject2.Add(new JProperty("photo", pic_str));
            jObject1.Add(new JProperty("msg", jObject2));
            postData.Add("json_msg", jObject1.ToString());
            postData.Add("room_act", "speak");
            postData.Add("room_id", room_id);
            string ss = get_http_data(url_way + room_svr + SOLVIRIO_node + id_token, to_post_data(postData));
            // get_http_data already turns every transport failure into "", so checking "" here
            // covers network errors.
            if (ss == "")
                return "";
            try
            {
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("err", out jsontemp);
            // A missing err key leaves the token null, and its ToString throws into the catch, so
            // replies without err also give "".
            if (jsontemp.ToString() == "-2")
            {
                return "";
            }
            jo.TryGetValue("ts", out jsontemp);
            return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Posts a chat line to a room with a fixed White color and returns the reply's ts, using
        /// the same "" rules as get_chatroom_speak_pic.
        /// </summary>
        public string get_chatroom_speak(string room_svr,string room_id,string speak)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   

            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "chat"));//发送料形式
            jObject1.Add(new JProperty("reply", "0"));//回复是否加入
            jObject1.Add(new JProperty("room_id",room_id));
            jObject1.Add(new JProperty("from", login_id));
            jObject2.Add(new JProperty("color", "White"));
            jObject2.Add(new JProperty("text", speak));
            jObject1.Add(new JProperty("msg", jObject2));
            postData.Add("json_msg", jObject1.ToString());
            postData.Add("room_act", "speak");
            postData.Add("room_id", room_id);
            string ss = get_http_data(url_way + room_svr + SOLVIRIO_node + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            try
            {
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("err", out jsontemp);
            if (jsontemp.ToString() == "-2")
            {
               return "";
            }
            jo.TryGetValue("ts", out jsontemp);
            return jsontemp.ToString();
            }
            catch
            {
               return "";
            }
        }
        /// <summary>
        /// Asks a room host for the room's name, type, picture and member ids; room_type "" tells
        /// the caller the data is not valid.
        /// </summary>
        public chatroom_who_data get_chatroom_who(string room_svr,string room_id)
        {
            chatroom_who_data chatdata = new chatroom_who_data();
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("room_act", "who");
            postData.Add("room_id", room_id);
            string ss = get_http_data(url_way+room_svr + SOLVIRIO_node + id_token, to_post_data(postData));
            // room_type is already "" by default; setting it again keeps the failure mark
            // explicit.
            if (ss == "")
            {
                chatdata.room_type = "";
                return chatdata;
            }
            try
            {
                JObject jo = JObject.Parse(ss);
                JToken jsontemp;
                jo.TryGetValue("room_name",out jsontemp);
                chatdata.room_name = jsontemp.ToString();
                jo.TryGetValue("room_type", out jsontemp);
                chatdata.room_type = jsontemp.ToString();
                jo.TryGetValue("room_pic", out jsontemp);

                chatdata.room_pic = jsontemp.ToString();
                // A JSON null picture prints as the text "null", which is mapped to "" so callers
                // see one empty marker.
                if (chatdata.room_pic == "null")
                    chatdata.room_pic = "";
                jo.TryGetValue("room_user_id", out jsontemp);
                // room_user_id is an array of objects, and only each one's user_id is kept, in
                // server order.
                JArray ja = JArray.Parse(jsontemp.ToString());
                foreach (JObject jsontemp2 in ja)
                {
                    jo = JObject.Parse(jsontemp2.ToString());
                    jo.TryGetValue("user_id", out jsontemp);
                    chatdata.room_user_id.Add(jsontemp.ToString());
                }
                return chatdata;
            }
            catch
            {
                chatdata.room_type = "";
                return chatdata;
            }
        }
        /// <summary>
        /// Joins the room and returns the raw reply; get_chatroom_add_n calls it right after
        /// dispatch and ignores the result.
        /// </summary>
        public string get_chatroom_join(string room_svr,string room_id)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("room_act", "join");
            postData.Add("room_id", room_id);
            string ss = get_http_data(url_way + room_svr + SOLVIRIO_node + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Leaves the room and returns the reply's err value as text, or "" when the request
        /// failed.
        /// </summary>
        public string get_chatroom_quit(string room_svr,string room_id)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("room_act", "quit");
            postData.Add("room_id", room_id);
            string ss = get_http_data(url_way + room_svr + SOLVIRIO_node + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("err", out jsontemp);
            return jsontemp.ToString();
        }

        /// <summary>
        /// Creates a room, joins it and, when name is not empty, renames it, all on the room_svr
        /// returned by dispatch. The join and rename replies are not checked; only an empty room_id
        /// stops early.
        /// </summary>
        public list_room get_chatroom_add_n(string name)
        {
            list_room room = new list_room();
            room = get_chatroom_add();
            if (room.room_id == "")
                return room;
            get_chatroom_join(room.room_svr,room.room_id);
            if(name!="")
            {
                get_chatroom_rename(room.room_svr,room.room_id,name);
            }
            return room;
        }
        /// <summary>
        /// Asks the dispatcher for a new room and returns its host and id, or a room with both
        /// fields "" on any failure.
        /// </summary>
        public list_room get_chatroom_add()
        {
            list_room room = new list_room();
            // An empty post body still makes a POST with ContentLength 0.
            string ss = get_http_data(SOLVIRIO_CHAT_URL + SOLVIRIO_dispatch + id_token, "");
            if (ss == "")
            {
                room.room_svr = "";
                room.room_id = "";
            }
            // An empty reply reaches JObject.Parse as well, and the parse fails, so the catch
            // returns the blank room.
            try{
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("room_svr", out jsontemp);
            room.room_svr = jsontemp.ToString();
            jo.TryGetValue("room_id", out jsontemp);
            room.room_id = jsontemp.ToString();
            return room;
            }
            catch
            {
                room.room_svr = "";
                room.room_id = "";
                return room;
            }
        }
        /// <summary>
        /// Lists the rooms from the dispatcher's room_arr; failures and malformed replies give an
        /// empty list, never null.
        /// </summary>
        public List<list_room> get_list_chatroom()
        {
            List<list_room> list_room_arr = new List<list_room>();
            string ss = get_http_data(SOLVIRIO_CHAT_URL + SOLVIRIO_list_chatroom + id_token, "");
            if (ss == "")
                return list_room_arr;
            try
            {
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("room_arr", out jsontemp);
            JArray ja = JArray.Parse(jsontemp.ToString());
            foreach (JObject jsontemp2 in ja)
            {
                list_room room = new list_room();
                jo = JObject.Parse(jsontemp2.ToString());
                jo.TryGetValue("room_id", out jsontemp);
                room.room_id =jsontemp.ToString();
                jo.TryGetValue("room_svr", out jsontemp);
                room.room_svr = jsontemp.ToString();

                list_room_arr.Add(room);
            }
            return list_room_arr;
            }
            catch
            {
                return list_room_arr;
            }
        }
        #endregion
        #region msg
        /// <summary>
        /// Returns the cached picture string, which holds whatever get_id_login or
        /// get_renew_picture last stored.
        /// </summary>
        public string get_my_picture()
        {
            return picture;
        }
        /// <summary>
        /// Sends a pushmsg carrying text, a point, a radius and a begin/end window to target_ids
        /// tagged with room_id. Returns ts on success or "" on failure, err "-2" or a malformed
        /// reply.
        /// </summary>
        public string msg_send_loc_group(string room_id,string target_ids, string msg_m, double lat, double lon,int radius,string begin_ts,string end_ts)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("target_user_id", target_ids);
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "pushmsg"));//发送料形式
            jObject1.Add(new JProperty("from", login_id));
            jObject1.Add(new JProperty("room_id", room_id));
            // Invariant culture keeps "." as the decimal separator, so 25.5 is sent as "25.5" on
            // any system locale.
            jObject2.Add(new JProperty("lat", lat.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            jObject2.Add(new JProperty("lon", lon.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            jObject2.Add(new JProperty("radius", radius.ToString()));
            jObject2.Add(new JProperty("begin_ts_str", begin_ts));
            jObject2.Add(new JProperty("end_ts_str", end_ts));
            jObject2.Add(new JProperty("text", msg_m));
            jObject1.Add(new JProperty("msg", jObject2));
            // JsonConvert.SerializeObject gives compact JSON here, while the other senders use
            // JObject.ToString's indented form; both are valid JSON text for the json_msg field.
            postData.Add("json_msg", Newtonsoft.Json.JsonConvert.SerializeObject(jObject1));
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEND + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            try
            {
                JObject jo = JObject.Parse(ss);
                JToken jsontemp;
                jo.TryGetValue("err", out jsontemp);
                if (jsontemp.ToString() == "-2")
                {
                    return "";
                }
                jo.TryGetValue("ts", out jsontemp);
                return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Same pushmsg payload as msg_send_loc_group, but sent to one target with no room_id,
        /// returning ts or "" under the same rules.
        /// </summary>
        public string msg_send_loc(string target,string msg_m,double lat,double lon,int radius,string begin_ts,string end_ts)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("target_user_id", target);
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "pushmsg"));//发送料形式
            jObject1.Add(new JProperty("from", login_id));
            jObject2.Add(new JProperty("lat", lat.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            jObject2.Add(new JProperty("lon", lon.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            jObject2.Add(new JProperty("radius", radius.ToString()));
            jObject2.Add(new JProperty("begin_ts_str",begin_ts));
            jObject2.Add(new JProperty("end_ts_str", end_ts));
            jObject2.Add(new JProperty("text", msg_m));
            jObject1.Add(new JProperty("msg", jObject2));
            postData.Add("json_msg",Newtonsoft.Json.JsonConvert.SerializeObject(jObject1));
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEND + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            try
            {
                JObject jo = JObject.Parse(ss);
                JToken jsontemp;
                jo.TryGetValue("err", out jsontemp);
                if (jsontemp.ToString() == "-2")
                {
                    return "";
                }
                jo.TryGetValue("ts", out jsontemp);
                return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Sends a photo directly to one user with reply "1" (room photos use "0"), returning ts or
        /// "".
        /// </summary>
        public string pic_send(string target,string pic_str)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("target_user_id", target);
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "photo"));//发送料形式
            jObject1.Add(new JProperty("reply", "1"));//回复是否加入
            jObject1.Add(new JProperty("from", login_id));
            jObject2.Add(new JProperty("photo", pic_str));
            jObject1.Add(new JProperty("msg", jObject2));
            postData.Add("json_msg", jObject1.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEND + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            try
            {
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("err", out jsontemp);
            if (jsontemp.ToString() == "-2")
            {
                return "";
            }
            jo.TryGetValue("ts", out jsontemp);
            return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Sends a White chat line to one user and returns the reply's ts, or "" on an empty reply,
        /// err "-2" or a parse failure.
        /// </summary>
        public string msg_send(string target,string msg_m)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("target_user_id", target);
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "chat"));//发送料形式
            jObject1.Add(new JProperty("reply", "1"));//回复是否加入
            jObject1.Add(new JProperty("from", login_id));
            jObject2.Add(new JProperty("color", "White"));
            jObject2.Add(new JProperty("text", msg_m));
            jObject1.Add(new JProperty("msg", jObject2));
            postData.Add("json_msg", jObject1.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEND + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            try
            {
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("err", out jsontemp);
            if(jsontemp.ToString()=="-2")
            {
                return "";
            }
            jo.TryGetValue("ts", out jsontemp);
            return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Sends a findloc request into a room through the node endpoint with room_act speak,
        /// returning ts or "".
        /// </summary>
        public string request_loc_group(string room_svr,string room_id)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("room_act", "speak");
            postData.Add("room_id", room_id);
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "findloc"));//发送料形式
            jObject1.Add(new JProperty("from", login_id));
            jObject1.Add(new JProperty("room_id", room_id));
            jObject1.Add(new JProperty("reply", "1"));//回复是否加入
            // msg is the four-letter string "null", not a JSON null token.
            jObject1.Add(new JProperty("msg", "null"));
            postData.Add("json_msg", jObject1.ToString());
            string ss = get_http_data(url_way + room_svr + SOLVIRIO_node + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            try
            {
                JObject jo = JObject.Parse(ss);
                JToken jsontemp;
                jo.TryGetValue("err", out jsontemp);
                if (jsontemp.ToString() == "-2")
                {
                    return "";
                }
                jo.TryGetValue("ts", out jsontemp);
                return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Sends a findloc request to one user through SEND, returning ts or "" under the usual
        /// rules.
        /// </summary>
        public string request_loc(string target)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("target_user_id", target);
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "findloc"));//发送料形式
            jObject1.Add(new JProperty("from", login_id));
            jObject1.Add(new JProperty("reply", "1"));//回复是否加入
            jObject1.Add(new JProperty("msg", "null"));
            postData.Add("json_msg", jObject1.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEND + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            try
            {
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("err", out jsontemp);
            if (jsontemp.ToString() == "-2")
            {
                return "";
            }
            jo.TryGetValue("ts", out jsontemp);
            return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Sends a read receipt for mid and returns the raw reply; here msg is a JSON string
        /// holding serialized text, not a nested object.
        /// </summary>
        public string msg_send_read(string target,string mid)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("target_user_id", target);
            JObject jObject1 = new JObject();
            JObject jObject2 = new JObject();
            jObject1.Add(new JProperty("type", "read"));//发送料形式
            jObject1.Add(new JProperty("from", login_id));
            jObject2.Add(new JProperty("readMid", mid));
            jObject1.Add(new JProperty("msg", Newtonsoft.Json.JsonConvert.SerializeObject(jObject2)));
            postData.Add("json_msg", jObject1.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEND + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Cursor set by msg_get when it stops normally; callers can pass it back in to continue
        /// polling from there.
        /// </summary>
        public string ref_mid_get = "0";
        public string ref_mid_get_old = "1";
        /// <summary>
        /// Cursor set by get_chatroom_fetch when it stops, and stamped into each fetched room
        /// message's mid.
        /// </summary>
        public string ref_mid_fetch = "0";
        /// <summary>
        /// Polls the cluster_domain host for direct messages after ref_mid_o, following cursors
        /// page by page until one repeats or the reply is empty. It keeps only chat, sendloc, photo
        /// and invite entries. Any exception returns the messages gathered so far without updating
        /// ref_mid_get.
        /// </summary>
        public List<msg_data> msg_get(string ref_mid_o)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            List<msg_data> msg_arr = new List<msg_data>();
            //发送HTTP请求，获取返回数据
            string target_ref_mid = ref_mid_o;
            string msg = "";
            try
            {
                while (true)
                {
                    postData.Add("ref_mid", ref_mid_o);//下载讯息的唯一ID
                    // With cluster_domain still empty (no login) the URL has no host, and the
                    // request fails inside or before get_http_data.
                    msg = get_http_data(url_way + cluster_domain + SOLVIRIO_GET + id_token, to_post_data(postData));
                    if (msg == "")
                    {
                        ref_mid_get = target_ref_mid;
                        return msg_arr;
                    }
                    JObject jo = JObject.Parse(msg);
                    JToken jsontemp;
                    jo.TryGetValue("ref_mid", out jsontemp);
                    target_ref_mid = jsontemp.ToString();
                    if (msg == "{\"err\":0}")
                    {
                        ref_mid_get = target_ref_mid;
                        return msg_arr;
                    }
                    // An unchanged cursor means no newer messages, so polling stops here.
                    if (target_ref_mid == ref_mid_o)
                    {
                        ref_mid_get = target_ref_mid;
                        return msg_arr;
                    }
                    jo.TryGetValue("json_msg", out jsontemp);
                    JArray ja_msg = JArray.Parse(jsontemp.ToString());
                    // Each json_msg item is JSON text, as in get_chatroom_fetch, and is parsed
                    // again on its own.
                    foreach (string s in ja_msg)
                    {
                        JObject jo_tmp = JObject.Parse(s);
                        msg_data msg_content = new msg_data();
                        msg_content.json_msg = Newtonsoft.Json.JsonConvert.SerializeObject(jo_tmp);
                        jo_tmp.TryGetValue("type", out jsontemp);
                        msg_content.type = jsontemp.ToString();
                        jo_tmp.TryGetValue("from", out jsontemp);
                        msg_content.from = jsontemp.ToString();
                        jo_tmp.TryGetValue("type", out jsontemp);
                        msg_content.type = jsontemp.ToString();
                        jo_tmp.TryGetValue("from", out jsontemp);
                        msg_content.from = jsontemp.ToString();
                        // arrive entries skip ts, so their ts stays "".
                        if (msg_content.type != "arrive")
                        {
                            jo_tmp.TryGetValue("ts", out jsontemp);
                            msg_content.ts = jsontemp.ToString();
                        }
                        jo_tmp.TryGetValue("msg", out jsontemp);
                        // Only chat and sendloc read msg as an object; photo and invite keep their
                        // payload only in json_msg.
                        if (msg_content.type == "chat")
                        {
                            JObject jo_tmp2 = JObject.Parse(jsontemp.ToString());
                            jo_tmp2.TryGetValue("text", out jsontemp);
                            msg_content.text = jsontemp.ToString();
                            msg_arr.Add(msg_content);
                        }
                        else if (msg_content.type == "sendloc")
                        {
                            JObject jo_tmp2 = JObject.Parse(jsontemp.ToString());
                            jo_tmp2.TryGetValue("lat", out jsontemp);
                            msg_content.lat = jsontemp.ToString();
                            jo_tmp2.TryGetValue("lon", out jsontemp);
                            msg_content.lon = jsontemp.ToString();
                            msg_arr.Add(msg_content);
                        }
                        else if (msg_content.type == "photo")
                        {
                            msg_arr.Add(msg_content);
                        }
                        else if (msg_content.type == "invite")
                        {
                            msg_arr.Add(msg_content);
                        }
                    }
                    // Clearing avoids a duplicate-key Add for ref_mid on the next pass.
                    postData.Clear();
                    ref_mid_o = target_ref_mid;
                }
            }
            catch
            {
                return msg_arr;
            }
        }
        #endregion
        #region http
        /// <summary>
        /// Accepts a server certificate only when there are no SSL policy errors at all.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }



        /// <summary>
        /// Posts post_data as a form body to url with Basic credentials and returns the body of a
        /// 200 reply. Every failure, whether a connection error, a non-success status (GetResponse
        /// throws for these) or a read error, comes back as "", which is why callers test for "".
        /// </summary>
        public static string get_http_data(String url, String post_data)
        {
            // ServerCertificateValidationCallback is process-wide, so assigning it on every call
            // also affects other HttpWebRequest users in the process.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult); //注意ServicePointManager是在System.Net命名空间里的

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            // Basic scheme: base64 of ASCII "user:password", so for example "a:b" becomes "YTpi".
            httpWebRequest.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(new ASCIIEncoding().GetBytes(http_lib.SOLVIRIO_USERNAME + ":" + http_lib.SOLVIRIO_PASSWORD)));
            
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            byte[] body = null;
            // Encodes as UTF-8; to_post_data has already percent-escaped the values, so the body
            // is plain ASCII.
            body=Encoding.UTF8.GetBytes(post_data);
            httpWebRequest.ContentLength = body.Length;
            
            try
            {
                System.IO.Stream stream = httpWebRequest.GetRequestStream();
                stream.Write(body, 0, body.Length);
                stream.Close();
            string dataRecived = "";
                    HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    // A 200 with an empty body also returns "", which callers cannot tell apart
                    // from a failure.
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
                        dataRecived = streamReader.ReadToEnd();
                    }
                    httpWebResponse.Close();
                    return dataRecived;

            }
            catch
            {
                return "";
            }
        }
        #endregion
        #region image
        /// <summary>
        /// Decodes a base64 image and returns a grayscale copy, or null for "". Bad base64 throws
        /// FormatException, and bytes that are not an image throw from the Bitmap constructor;
        /// neither is caught.
        /// </summary>
        public System.Drawing.Bitmap gray_BitmapFromBase64(string base64)
        {
            System.Drawing.Bitmap bitmap = null;
            if (base64 == "")
                return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(base64));
            using (ms)
            {
                // The Bitmap is copied so the result does not depend on the MemoryStream, which
                // GDI+ otherwise needs kept open for the bitmap's lifetime.
                using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(ms)) bitmap = new System.Drawing.Bitmap(src);
                for (int i = 0; i < bitmap.Width; i++)
                {
                    for (int j = 0; j < bitmap.Height; j++)
                    {
                        System.Drawing.Color originColor = bitmap.GetPixel(i, j);
                        // Plain average of the channels with integer division: (30, 60, 90) gives
                        // 60, and (1, 1, 2) gives 1.
                        int grayScale = (originColor.R + originColor.G + originColor.B) / 3;//灰度值计算公式
                        // FromArgb with three arguments sets alpha to 255, so any transparency in
                        // the source becomes opaque.
                        bitmap.SetPixel(i, j, System.Drawing.Color.FromArgb(grayScale, grayScale, grayScale));
                    }
                }
                ms.Close();
            }
            return bitmap;
        }
        /// <summary>
        /// Same decoding as gray_BitmapFromBase64 without the gray pass: null for "", and
        /// exceptions propagate for bad input.
        /// </summary>
        public System.Drawing.Bitmap BitmapFromBase64(string base64)
        {
            System.Drawing.Bitmap bitmap = null;
            if (base64 == "")
                return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(base64));
            using (ms)
            {
                using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(ms)) bitmap = new System.Drawing.Bitmap(src);
                ms.Close();
            }
            return bitmap;
        }
        /// <summary>
        /// Returns the file's raw bytes as base64, unchanged, whatever the image format.
        /// </summary>
        public string image_file_to_base64(string filename)
        {
            // UriKind.Absolute makes a relative filename throw UriFormatException before the file
            // is read.
            BitmapImage bImg = new BitmapImage(new Uri(filename, UriKind.Absolute));
            return Convert.ToBase64String(System.IO.File.ReadAllBytes(filename));
        }
        #endregion
        #region misc
        /// <summary>
        /// Hex digest of the UTF-8 bytes: 20 bytes become 40 lowercase hex characters; get_id_login
        /// and get_renew_password send this form.
        /// </summary>
        private string GetSHA1(string source)
        {
            System.Security.Cryptography.SHA1CryptoServiceProvider sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            byte[] bt = System.Text.Encoding.UTF8.GetBytes(source);
            byte[] output = sha1.ComputeHash(bt);
            sha1.Clear();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < output.Length; i++)
            {
                //转化为16进制   
                sb.Append(output[i].ToString("X").PadLeft(2, '0'));
            }
            return sb.ToString().ToLower();
        }
        #endregion
        #region user
        /// <summary>
        /// Joins entries as key=value pairs with "&amp;" and percent-escapes only the values, so
        /// {a:"x y", b:"1"} becomes "a=x%20y&amp;b=1"; an empty dictionary gives "".
        /// </summary>
        public string to_post_data(Dictionary<string, string> postData)
        {
            StringBuilder query = new StringBuilder();
            int i = 0;
            foreach (KeyValuePair<string, string> field in postData)
            {
                if (i != 0) query.Append("&");
                query.Append(field.Key).Append("=").Append(Uri.EscapeDataString(field.Value));
                i++;
            }
            return query.ToString();  
        }
        /// <summary>
        /// Changes the password: the old one is sent as its SHA-1 hex, the new one exactly as
        /// given; returns the raw reply.
        /// </summary>
        public string get_renew_password(string old_pincode, string pincode)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            jo2.Add("old_pincode",GetSHA1(old_pincode));
            jo2.Add("pincode", pincode);
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("profile_json", jo2);
            // The form field profile_json contains an object that itself wraps the changes under
            // profile_json again; all renew calls use this double wrapping.
            postData.Add("profile_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RENEW_PROFILE + id_token, to_post_data(postData));           
            return ss;            
        }
        /// <summary>
        /// Updates only the nickname through renew_profile and returns the raw reply.
        /// </summary>
        public string get_renew_nickname(string nickname)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            jo2.Add("nickname", nickname);
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("profile_json", jo2);
            postData.Add("profile_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RENEW_PROFILE + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Updates only the status message, with the same double profile_json wrapping.
        /// </summary>
        public string get_renew_status_msg(string status_msg)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            jo2.Add("status_msg", status_msg);
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("profile_json", jo2);
            postData.Add("profile_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RENEW_PROFILE + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Sends status as the caller's string; the server's numeric form is read back by
        /// get_status.
        /// </summary>
        public string get_renew_status(string status)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            jo2.Add("status", status);
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("profile_json", jo2);
            postData.Add("profile_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RENEW_PROFILE + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Sends login "1" through renew_profile and returns the raw reply.
        /// </summary>
        public string get_renew_login()
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            jo2.Add("login", "1");
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("profile_json", jo2);
            postData.Add("profile_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RENEW_PROFILE + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Sends logout "1" through renew_profile, mirroring get_renew_login.
        /// </summary>
        public string get_renew_logout()
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            jo2.Add("logout", "1");
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("profile_json", jo2);
            postData.Add("profile_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RENEW_PROFILE + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Sends the full additional profile block plus nickname. It writes every value into the
        /// static cache before the request, so the cache changes even when the request fails.
        /// </summary>
        public string get_renew_info(string fullname_m,string city_m,string phone_no_m,string birthday_m_y,string birthday_m_m,string birthday_m_d,string nickname)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Newtonsoft.Json.Linq.JObject jo3 = new JObject();
            // An empty month is treated as "1", so it goes out as "0".
            if (birthday_m_m == "")
                birthday_m_m = "1";
            jo3.Add("year",birthday_m_y);
            birthday_year = birthday_m_y;
            // Wire months are one less than the local value: "3" is sent as "2", and get_id_login
            // adds one back. A non-numeric month throws FormatException from Convert.ToInt16.
            jo3.Add("month", (Convert.ToInt16(birthday_m_m) - 1).ToString());
            birthday_month = birthday_m_m;
            jo3.Add("day", birthday_m_d);
            birthday_day = birthday_m_d;
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            jo2.Add(new JProperty("fullname",fullname_m));
            fullname = fullname_m;
            jo2.Add(new JProperty("city",city_m));
            city = city_m;
            jo2.Add(new JProperty("birthday",jo3));
            // picture is not a parameter; the cached value is resent so the additional block stays
            // complete.
            jo2.Add(new JProperty("picture",picture));
            JArray jarray = new JArray();
            // phone_no is always a two-item array whose second item is "", the same shape
            // get_id_login reads index 0 from.
            jarray.Add(phone_no_m);
            phone_no = phone_no_m;
            jarray.Add("");
            jo2.Add(new JProperty("phone_no", jarray));
            Newtonsoft.Json.Linq.JObject jo4 = new JObject();
            jo4.Add("additional", jo2);
            // nickname sits beside additional, not inside it.
            jo4.Add(new JProperty("nickname", nickname));
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("profile_json", jo4);
            postData.Add("profile_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RENEW_PROFILE + id_token, to_post_data(postData));
            return ss;   
        }
        /// <summary>
        /// Sends a new picture together with the rest of the additional block rebuilt from the
        /// cache, which holds empty strings until get_id_login or get_renew_info fills it; the
        /// cache's picture is updated before the request.
        /// </summary>
        public string get_renew_picture(string picture_new)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Newtonsoft.Json.Linq.JObject jo3 = new JObject();
            string month_m = birthday_month;
            // Same empty-month rule as get_renew_info: "" becomes "1", which is sent as "0".
            if (month_m == "")
                month_m = "1";
            jo3.Add("year",birthday_year);
            jo3.Add("month", (Convert.ToInt16(month_m) - 1).ToString());
            jo3.Add("day", birthday_day);
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            jo2.Add(new JProperty("fullname",fullname));
            jo2.Add(new JProperty("city", city));
            jo2.Add(new JProperty("birthday",jo3));
            jo2.Add(new JProperty("picture",picture_new));
            picture = picture_new;
            JArray jarray = new JArray();
            jarray.Add(phone_no);
            jarray.Add("");
            jo2.Add(new JProperty("phone_no", jarray));
            Newtonsoft.Json.Linq.JObject jo4 = new JObject();
            jo4.Add("additional", jo2);
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("profile_json", jo4);
            postData.Add("profile_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RENEW_PROFILE + id_token, to_post_data(postData));
            return ss;   
        }
        /// <summary>
        /// Adds one user to the contact list by posting {"modi_json":{"add":[username]}} as
        /// modi_json; returns the raw reply.
        /// </summary>
        public string get_modify_contact_add(string username)
        {
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            Newtonsoft.Json.Linq.JArray jarray = new Newtonsoft.Json.Linq.JArray();
            jarray.Add(username);
            jo2.Add(new JProperty("add", jarray));
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("modi_json", jo2);
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            postData.Add("modi_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_MODIFY_CONTACT + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Removes one user using the same shape with a del array; returns the raw reply.
        /// </summary>
        public string get_modify_contact_del(string username)
        {
            Newtonsoft.Json.Linq.JObject jo2 = new JObject();
            Newtonsoft.Json.Linq.JArray jarray = new Newtonsoft.Json.Linq.JArray();
            jarray.Add(username);
            jo2.Add(new JProperty("del", jarray));
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            jo.Add("modi_json", jo2);
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            postData.Add("modi_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_MODIFY_CONTACT + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Registers a new account with userid, pincode and email as form fields and the profile in
        /// add_json; birthday goes out as the caller's string and picture as "".
        /// </summary>
        public string get_signup(string userid, string pincode, string email,string fullname,string city,string birthday,string picture,string phone_no)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary     
            JObject jObject1 = new JObject();
            jObject1.Add(new JProperty("fullname", fullname));
            jObject1.Add(new JProperty("city", city));
            jObject1.Add(new JProperty("birthday", birthday));
            jObject1.Add(new JProperty("picture", ""));
            Newtonsoft.Json.Linq.JArray jarray = new Newtonsoft.Json.Linq.JArray();
            jarray.Add(phone_no);
            jarray.Add("");
            jObject1.Add(new JProperty("phone_no", jarray));
            postData.Add("userid", userid);
            postData.Add("pincode", pincode);
            postData.Add("email", email);
            postData.Add("add_json", jObject1.ToString());
            // Sign-up uses no id_token, so it works before any login.
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SIGNUP, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Fetches suggested users from recmd_json; failures and malformed replies give an empty
        /// list, never null.
        /// </summary>
        public List<recommandation> get_recommandation()
        {
            List<recommandation> result = new List<recommandation>();
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RECOMMANDATION + id_token, "");
            if (ss == "")
                return result;
            try
            {
                JObject jo = JObject.Parse(ss);
                JToken jsontemp;
                jo.TryGetValue("recmd_json", out jsontemp);
                // An empty array ends early, before any parsing.
                if (jsontemp.ToString() == "[]")
                    return result;
                JArray ja = JArray.Parse(jsontemp.ToString());
                foreach (JObject jsontemp2 in ja)
                {
                    jo = JObject.Parse(jsontemp2.ToString());
                    jo.TryGetValue("user_id", out jsontemp);
                    string user_id_tmp = jsontemp.ToString();
                    jo.TryGetValue("fullname", out jsontemp);
                    string fullname_tmp = jsontemp.ToString();
                    jo.TryGetValue("city", out jsontemp);
                    string city_tmp = jsontemp.ToString();
                    recommandation item = new recommandation();
                    item.fullname = fullname_tmp;
                    item.city = city_tmp;
                    item.user_id = user_id_tmp;
                    result.Add(item);
                }
                return result;
            }
            catch
            {
                return result;
            }
        }
        /// <summary>
        /// Queries one user's status. The reply's status_json array is read only at index 0, and a
        /// failed request gives the defaulted user_status built below.
        /// </summary>
        public user_status get_status(string username)
        {
            user_status stat = new user_status();
            Newtonsoft.Json.Linq.JObject jo = new JObject();
            Newtonsoft.Json.Linq.JArray ja = new JArray();
            ja.Add(username);
            jo.Add(new JProperty("userid_json", ja));
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            postData.Add("userid_json", jo.ToString());
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_STATUS + id_token, to_post_data(postData));
            if (ss == "")
            {
                stat.lat = "";
                stat.lon = "";
                stat.login_ts = "0";
                stat.logout_ts = "0";
                stat.nickname = "";
                stat.status_msg = "";
                stat.status = 0;
                stat.ts = "";
                stat.query_userid = "";
                return stat;                
            }
            try
            {
            JObject jo_s = JObject.Parse(ss);
            JToken jsontemp;
            JToken jsontemp2;
            jo_s.TryGetValue("status_json",out jsontemp);
            // The direct cast throws if status_json is not an array, and a missing key leaves
            // null, which fails at the index; both reach the catch.
            JArray ja_s = (JArray)jsontemp;
            JObject jo_s2 = JObject.Parse(ja_s[0].ToString());
            jo_s2.TryGetValue("nickname",out jsontemp2);
            stat.nickname = jsontemp2.ToString();
            jo_s2.TryGetValue("status", out jsontemp2);
            // The explicit int conversion throws for a non-numeric status, which also lands in the
            // catch.
            stat.status = (int)jsontemp2;
            jo_s2.TryGetValue("status_msg", out jsontemp2);
            stat.status_msg = jsontemp2.ToString();
            jo_s2.TryGetValue("login_ts", out jsontemp2);
            stat.login_ts = jsontemp2.ToString();
            jo_s2.TryGetValue("logout_ts", out jsontemp2);
            stat.logout_ts = jsontemp2.ToString();
            jo_s2.TryGetValue("query_userid", out jsontemp2);
            stat.query_userid = jsontemp2.ToString();
            jo_s2.TryGetValue("loc", out jsontemp2);
            // lat and lon are filled only when loc is null, and then as empty strings.
            if (jsontemp2.ToString() == "null")
            {
                stat.lat = "";
                stat.lon = "";
            }
            return stat;
            }
            catch
            {
                stat.nickname = "";
                stat.status = 0;
                stat.status_msg = "";
                stat.login_ts = "0";
                stat.logout_ts = "0";
                stat.query_userid = "";
                return stat;
            }

        }
        /// <summary>
        /// Posts user_id to the blockswitch endpoint and returns the raw reply.
        /// </summary>
        public string get_blockswitch(string username)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("user_id", username);
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_BLOCKSWITCH + id_token, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Requests a password reset for userid and email without a token; returns the raw reply.
        /// </summary>
        public string get_resetpwd(string userid, string email)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("userid",userid);
            postData.Add("email", email);
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RESETPWD, to_post_data(postData));
            return ss;
        }
        /// <summary>
        /// Loads the contact lists and their counts; on failure the empty user_list keeps null
        /// arrays and zero counts.
        /// </summary>
        public user_list get_list_contact()
        {
                user_list contacts = new user_list();
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_LIST_CONTACT + id_token, "");
            if (ss == "")
                return contacts;
            try
            {
            JObject jo = JObject.Parse(ss);
            JToken jsontemp;
            jo.TryGetValue("active_user", out jsontemp);
            JArray ja =JArray.Parse(jsontemp.ToString());
            // LongCount is cast to int for the count, so the count always equals the array's
            // length.
            contacts.active_user_all=(int)ja.LongCount();
            contacts.active_user = ja;
            jo.TryGetValue("block_user", out jsontemp);
            JArray jb=JArray.Parse(jsontemp.ToString());
            contacts.block_user_all=(int)jb.LongCount();
            contacts.block_user = jb;
            return contacts;
            }
            catch
            {
                return contacts;
            }
            
        }

        /// <summary>
        /// Asks for a resend for the given user and email without a token; returns the raw reply.
        /// </summary>
        public string get_resend(string username, string email)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("userid", username);
            postData.Add("email", email);
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_RESEND, to_post_data(postData));
            return ss;
        }

        /// <summary>
        /// Returns the picture field of the first status_json entry for username, or "" on any
        /// failure.
        /// </summary>
        public string get_status_picture(string username)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            Newtonsoft.Json.Linq.JArray jarray = new Newtonsoft.Json.Linq.JArray();
            jarray.Add(username);
            JObject jo = new JObject();
            jo.Add(new JProperty("userid_json", jarray));
            postData.Add("userid_json",Newtonsoft.Json.JsonConvert.SerializeObject(jo));

            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_STATUS_PICTURE + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            try
            {
            JObject jo1 = JObject.Parse(ss);
            JToken jsontemp;
            jo1.TryGetValue("status_json",out jsontemp);
            JArray ja = JArray.Parse(jsontemp.ToString());
            jo1 = JObject.Parse(ja[0].ToString());
            jo1.TryGetValue("picture", out jsontemp);
            return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Looks up a user's picture by search_user_id and returns the picture field, or "" when
        /// the request failed or the key is missing.
        /// </summary>
        public string get_search_picture(string username)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("search_user_id", username);
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEARCH_PICTURE + id_token, to_post_data(postData));
            if (ss == "")
                return "";
            JObject jo = JObject.Parse(ss);
            try
            {
                JToken jsontemp;
                jo.TryGetValue("picture",out jsontemp);
                return jsontemp.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Searches by keyword and returns the search_json array, with an empty JArray (never null)
        /// on failure.
        /// </summary>
        public Newtonsoft.Json.Linq.JArray get_search(string search_key)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary   
            postData.Add("keyword", search_key);
            string ss = get_http_data(SOLVIRIO_URL + SOLVIRIO_SEARCH + id_token, to_post_data(postData));
            if (ss == "")
            {
                return new JArray();
            }
            try
            {
                JObject jo = JObject.Parse(ss);
                JToken jsontemp;
                jo.TryGetValue("search_json", out jsontemp);
                JArray ja = JArray.Parse(jsontemp.ToString());                
                return ja;
            }
            catch
            {
                return new JArray();
            }
        }
        /// <summary>
        /// Static hand-off slot: the dispatcher callback in get_id_login writes the login reply
        /// here and the caller reads it after PushFrame returns.
        /// </summary>
        static String tmp_login_str;
        /// <summary>
        /// Logs in and returns the reply's fields as a dictionary, storing token, hosts and profile
        /// in the static fields on the way. An empty dictionary means no reply or a malformed core;
        /// a lone err entry means the server refused the login.
        /// </summary>
        public Dictionary<string, string> get_id_login(string username, string password)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>(); //装载POST参数的Dictionary
            Dictionary<string, string> return_content = new Dictionary<string, string>();
            // login_id is set before the request, so it holds the username even if the login
            // fails.
            login_id = username;
            // Only the SHA-1 hex of the password is sent, under the key field.
            postData.Add("key", GetSHA1(password));
            // The request runs as a Background-priority dispatcher callback, and PushFrame starts
            // a nested message loop that keeps the UI thread pumping until the callback sets
            // Continue to false.
            System.Windows.Threading.DispatcherFrame frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,new System.Threading.SendOrPostCallback(delegate(object arg)
            {
                tmp_login_str = get_http_data(http_lib.SOLVIRIO_URL + SOLVIRIO_LOGIN + username, to_post_data(postData));
                System.Windows.Threading.DispatcherFrame f = arg as System.Windows.Threading.DispatcherFrame;
                f.Continue = false;
            }),frame);
            // Blocks here until the callback has stored tmp_login_str, so the read below sees this
            // call's reply.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            string login_str = tmp_login_str;
            if (login_str == "")
            {
                return return_content;
            }
            Newtonsoft.Json.Linq.JObject jo = JObject.Parse(login_str);
            //err
            JToken jsontemp;
            try
            {
                jo.TryGetValue("err", out jsontemp);
                return_content.Add("err", jsontemp.ToString());
                // Any err other than "0" returns a dictionary holding only err; the token and
                // profile are left untouched.
                if (jsontemp.ToString() != "0")
                {
                    return return_content;
                }
            }
            catch
            {
                return_content.Clear();
                return return_content;
            }
            //基本设置(包含id_token)
            try
            {
                jo.TryGetValue("device_token", out jsontemp);
                return_content.Add("device_token", jsontemp.ToString());
                //token
                jo.TryGetValue("token", out jsontemp);
                // The value of token becomes the static id_token that every later authenticated
                // URL relies on.
                return_content.Add("token", jsontemp.ToString());
                //id_token赋值
                id_token = jsontemp.ToString();
                //此关键参数是没文档说明的，绝对是神参数。缺少此参数无法从网络上，连接到对使用者有关系的Socket上。
                jo.TryGetValue("cluster_domain", out jsontemp);
                return_content.Add("cluster_domain", jsontemp.ToString());
                // cluster_domain must be set for msg_get to have a host to poll.
                cluster_domain = jsontemp.ToString();//cluster_domain赋值
                //Push Domin
                jo.TryGetValue("push_domain", out jsontemp);
                return_content.Add("push_domain", jsontemp.ToString());
                push_domain = jsontemp.ToString();
                //Push Port
                jo.TryGetValue("push_port", out jsontemp);
                return_content.Add("push_port", jsontemp.ToString());
                push_port = jsontemp.ToString();

                //nickname
                jo.TryGetValue("nickname", out jsontemp);
                return_content.Add("nickname", jsontemp.ToString());
                //status
                jo.TryGetValue("status", out jsontemp);
                return_content.Add("status", jsontemp.ToString());
                //status_msg
                jo.TryGetValue("status_msg", out jsontemp);
                return_content.Add("status_msg", jsontemp.ToString());
                //login_ts
                jo.TryGetValue("login_ts", out jsontemp);
                return_content.Add("login_ts", jsontemp.ToString());
                //logout_ts
                jo.TryGetValue("logout_ts", out jsontemp);
                return_content.Add("logout_ts", jsontemp.ToString());
                //phone_ts
                jo.TryGetValue("phone_ts", out jsontemp);
                return_content.Add("phone_ts", jsontemp.ToString());
                //google_connect
                jo.TryGetValue("google_connect", out jsontemp);
                return_content.Add("google_connect", jsontemp.ToString());
                //live_connect
                jo.TryGetValue("live_connect", out jsontemp);
                return_content.Add("live_connect", jsontemp.ToString());
                // err is removed and added again, keeping one err entry that holds the reply's
                // value.
                if (return_content.ContainsKey("err"))
                    return_content.Remove("err");
                jo.TryGetValue("err", out jsontemp);
                return_content.Add("err", jsontemp.ToString());
            }
            catch
            {
                //err
                return_content.Clear();
                return return_content;
            }
            try
            {
                // Profile fields come from the nested add_json; a failure here keeps the core
                // entries and fills the rest with "".
                jo.TryGetValue("add_json", out jsontemp);
                Newtonsoft.Json.Linq.JObject add_json = JObject.Parse(jsontemp.ToString());
                //fullname
                add_json.TryGetValue("fullname", out jsontemp);
                return_content.Add("fullname", jsontemp.ToString());
                fullname = jsontemp.ToString();
                //city
                add_json.TryGetValue("city", out jsontemp);
                return_content.Add("city", jsontemp.ToString());
                city = jsontemp.ToString();
                //birthday
                add_json.TryGetValue("birthday", out jsontemp);
                Newtonsoft.Json.Linq.JObject birthday = JObject.Parse(jsontemp.ToString());
                JToken jsontemp3;
                birthday.TryGetValue("year", out jsontemp3);
                return_content.Add("birthday_year", jsontemp3.ToString());
                birthday_year = jsontemp3.ToString();
                birthday.TryGetValue("month", out jsontemp3);
                // The wire month is one less than the local form: a stored "2" is returned and
                // cached as "3".
                return_content.Add("birthday_month", (Convert.ToInt16(jsontemp3.ToString()) + 1).ToString());
                birthday_month = (Convert.ToInt16(jsontemp3.ToString()) + 1).ToString();
                birthday.TryGetValue("day", out jsontemp3);
                return_content.Add("birthday_day", jsontemp3.ToString());
                birthday_day = jsontemp3.ToString();
                //picture
                add_json.TryGetValue("picture", out jsontemp);
                return_content.Add("picture", jsontemp.ToString());
                picture = jsontemp.ToString();
                //phone_no
                add_json.TryGetValue("phone_no", out jsontemp);
                JArray phones = JArray.Parse(jsontemp.ToString());
                // Only the first phone number is kept, matching the two-item array the renew calls
                // send.
                return_content.Add("phone_no", phones[0].ToString());
                phone_no = phones[0].ToString();
            }
            catch
            {
                //err
                if (!return_content.ContainsKey("fullname"))
                    return_content.Add("fullname", "");
                // Each profile key not yet added gets "", so callers can always index these seven
                // keys after a successful core login.
                if (!return_content.ContainsKey("city"))
                    return_content.Add("city", "");
                if (!return_content.ContainsKey("birthday_year"))
                    return_content.Add("birthday_year", "");
                if (!return_content.ContainsKey("birthday_month"))
                    return_content.Add("birthday_month", "");
                if (!return_content.ContainsKey("birthday_day"))
                    return_content.Add("birthday_day", "");
                if (!return_content.ContainsKey("picture"))
                    return_content.Add("picture", "");
                if (!return_content.ContainsKey("phone_no"))
                    return_content.Add("phone_no", "");
            }

            return return_content;
        }

        /// <summary>
        /// Checks the service endpoint without a token; true only when the reply parses and its
        /// status is exactly 1.
        /// </summary>
        public bool check_solvirio_net()
        {
            string reply = get_http_data(SOLVIRIO_URL + SOLVIRIO_SERVICE, "");
            if (reply == "")
                return false;
            JToken jsontemp;
            int status;
            try
            {
                JObject jo = JObject.Parse(reply);
                jo.TryGetValue("status", out jsontemp);
                // A missing status or a non-integer value throws here and gives false.
                status = (int)jsontemp;
            }
            catch
            {
                return false;
            }
            if (status == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
