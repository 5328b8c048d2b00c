using System;
using System.Collections.Generic;
using System.Linq;
using LIB_HTTP;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandeVik.Tests
{
    // The service stand-in (stubs/server) on a free loopback port, the client pointed at it.
    public class StandIn : IDisposable
    {
        readonly Server.Service service = new Server.Service();
        public readonly string Svr;

        public StandIn()
        {
            // Start(0) lets the service pick a free port, so a busy port cannot make the tests
            // fail. The address it returns is what the tests expect back as cluster_domain and
            // room_svr.
            Svr = "127.0.0.1:" + service.Start(0);
            http_lib.url_way = "http://";
            http_lib.SOLVIRIO_URL = http_lib.SOLVIRIO_CHAT_URL = "http://" + Svr;
        }

        /// <summary>
        /// Stop wakes any waiting push poll and closes the listener.
        /// </summary>
        public void Dispose() => service.Stop();
    }

    // One class, so the tests run one after another: http_lib keeps the login in static fields.
    public class HttpLibTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Static like http_lib's own state, so every test drives the same client object.
        /// </summary>
        static readonly http_lib net = new http_lib(); // the program's one instance
        static readonly string pic = Convert.ToBase64String(new byte[] { 1, 2, 3, 4 });
        /// <summary>
        /// The counter makes each id unique across the whole class: "ann" becomes ann1, ann2 and so
        /// on. Without it a second "ann" would get -2 from the shared service.
        /// </summary>
        static int n;
        readonly string svr;

        public HttpLibTests(StandIn s) { svr = s.Svr; }

        static string Err(string reply) => JObject.Parse(reply)["err"].ToString();

        static string SignUp(string name)
        {
            // Every account gets password secret1 and a matching mail address. The address is the
            // one ResetPasswordAndResendActivation sends back.
            string id = name + ++n;
            Assert.Equal("0", Err(net.get_signup(id, "secret1", id + "@mail.test", "", "", "", "", "")));
            return id;
        }

        static Dictionary<string, string> LogIn(string id, string password = "secret1") => net.get_id_login(id, password);

        /// <summary>
        /// Replies carry the service's Unix time in seconds. It is read before the test reads its
        /// own clock, so it can be at most now. Five seconds of slack covers a slow request.
        /// </summary>
        static void IsNow(string ts)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.InRange(long.Parse(ts), now - 5, now);
        }

        [Fact]
        public void SignUpRefusesATakenId()
        {
            string id = SignUp("ann");
            // The id check comes before the mail check, so a new address still gets -2.
            Assert.Equal("-2", Err(net.get_signup(id, "secret1", "other@mail.test", "", "", "", "", "")));
        }

        [Fact]
        public void LogInNamesTheServiceAndRefusesAWrongPassword()
        {
            string id = SignUp("ann");
            var info = LogIn(id);
            Assert.Equal("0", info["err"]);
            // The client keeps the new token in its static field; later calls use it without
            // passing it.
            Assert.Equal(info["token"], http_lib.id_token);
            Assert.Equal(svr, info["cluster_domain"]);
            // The push server is given as a host and a port apart, and together they must name the
            // same address.
            Assert.Equal(svr, info["push_domain"] + ":" + info["push_port"]);
            Assert.NotEqual("0", LogIn(id, "wrong1")["err"]);
        }

        [Fact]
        public void ResetPasswordAndResendActivation()
        {
            string id = SignUp("ann");
            Assert.Equal("0", Err(net.get_resetpwd(id, id + "@mail.test")));
            Assert.Equal("-3", Err(net.get_resend(id, id + "@mail.test"))); // already active
        }

        [Fact]
        public void AddListAndDeleteAContact()
        {
            string bob = SignUp("bob"), ann = SignUp("ann");
            LogIn(ann);
            var added = JObject.Parse(net.get_modify_contact_add(bob));
            Assert.Equal("1", added["result_json"][0]["result"].ToString());
            // active_user lists the contact ids; active_user_all is their count.
            Assert.Equal(new[] { bob }, net.get_list_contact().active_user.Select(t => t.ToString()));
            net.get_modify_contact_del(bob);
            Assert.Equal(0, net.get_list_contact().active_user_all);
        }

        [Fact]
        public void BlockAndUnblockAContact()
        {
            string bob = SignUp("bob"), ann = SignUp("ann");
            LogIn(ann);
            net.get_modify_contact_add(bob);
            // The service only blocks an existing contact, hence the add first. Each blockswitch
            // flips the state, so the second call unblocks.
            Assert.Equal("0", Err(net.get_blockswitch(bob)));
            Assert.Equal(bob, net.get_list_contact().block_user.Single().ToString());
            net.get_blockswitch(bob);
            Assert.Equal(0, net.get_list_contact().block_user_all);
        }

        [Fact]
        public void AContactsStatusPictureAndOnlineState()
        {
            string bob = SignUp("bob"), ann = SignUp("ann");
            LogIn(bob);
            net.get_renew_picture(pic);
            // get_renew_login sets login_ts to the service time, while logout_ts is still 0 after
            // sign-up. That makes login_ts the larger one.
            net.get_renew_login();
            LogIn(ann);
            var status = net.get_status(bob);
            Assert.Equal(bob, status.query_userid);
            Assert.True(Convert.ToInt32(status.login_ts) > Convert.ToInt32(status.logout_ts));
            Assert.Equal(pic, net.get_status_picture(bob));
            LogIn(bob);
            net.get_renew_logout();
            LogIn(ann);
            status = net.get_status(bob);
            // Logout can land in the same second as the login, making both times equal. So the
            // test checks "not greater" instead of "less".
            Assert.False(Convert.ToInt32(status.login_ts) > Convert.ToInt32(status.logout_ts));
        }

        [Fact]
        public void SearchAndSearchPicture()
        {
            string bob = SignUp("bob"), ann = SignUp("ann");
            LogIn(bob);
            net.get_renew_picture(pic);
            LogIn(ann);
            // Search matches the keyword against id, nickname and full name, so the unique id
            // finds bob.
            Assert.Equal(new[] { bob }, net.get_search(bob).Select(r => r["user_id"].ToString()));
            Assert.Equal(pic, net.get_search_picture(bob));
        }

        [Fact]
        public void RecommendationsLeaveOutContacts()
        {
            string bob = SignUp("bob"), ann = SignUp("ann");
            LogIn(ann);
            // Recommendations list every other user who is not yet a contact.
            Assert.Contains(bob, net.get_recommandation().Select(r => r.user_id));
            net.get_modify_contact_add(bob);
            Assert.DoesNotContain(bob, net.get_recommandation().Select(r => r.user_id));
        }

        [Fact]
        public void AChatMessageAndAPhotoReachTheOtherUser()
        {
            string bob = SignUp("bob"), ann = SignUp("ann");
            LogIn(ann);
            IsNow(net.msg_send(bob, "hi bob"));
            IsNow(net.pic_send(bob, pic));
            // A shared location, as another device answers a location request.
            http_lib.get_http_data(http_lib.SOLVIRIO_URL + "/msgmgr/send/" + http_lib.id_token, net.to_post_data(new Dictionary<string, string> {
                { "target_user_id", bob }, { "json_msg", "{\"type\":\"sendloc\",\"msg\":{\"lat\":\"59.91\",\"lon\":\"10.75\"}}" } }));
            LogIn(bob);
            var got = net.msg_get("0");
            // Bob's queue keeps the order the messages were sent in.
            Assert.Equal(new[] { "chat", "photo", "sendloc" }, got.Select(m => m.type));
            Assert.Equal("59.91,10.75", got[2].lat + "," + got[2].lon);
            Assert.All(got, m => Assert.Equal(ann, m.from));
            Assert.Equal("hi bob", got[0].text);
            Assert.Equal(pic, JObject.Parse(got[1].json_msg)["msg"]["photo"].ToString());
            // Passing the last ref_mid back acknowledges the batch, and the service drops
            // everything up to it. A second read is then empty.
            Assert.Empty(net.msg_get(net.ref_mid_get)); // acknowledged
        }

        [Fact]
        public void ALocationRequestAndAGeoMessageAreAnsweredWithTheServiceTime()
        {
            string bob = SignUp("bob"), ann = SignUp("ann");
            LogIn(ann);
            IsNow(net.request_loc(bob));
            IsNow(net.msg_send_loc(bob, "here", 59.91, 10.75, 100, "2024/1/1 10:00", "2024/1/1 12:00"));
        }

        [Fact]
        public void AGroupWithANameAndAnInvite()
        {
            string bob = SignUp("bob"), ann = SignUp("ann");
            LogIn(ann);
            // Creates the room and names it "trip". That is why the fetch below holds a
            // changeroomname right after ann's join.
            var room = net.get_chatroom_add_n("trip");
            Assert.Equal(svr, room.room_svr);
            Assert.NotEqual("", net.get_chatroom_invite(bob, room.room_svr, room.room_id));

            LogIn(bob);
            // The invite comes to bob as a direct message, not through the room.
            var invite = JObject.Parse(net.msg_get("0").Single(m => m.type == "invite").json_msg);
            Assert.Equal(room.room_id, invite["room_id"].ToString());
            net.get_chatroom_join(invite["msg"]["roomHost"].ToString(), room.room_id);
            var who = net.get_chatroom_who(svr, room.room_id);
            Assert.Equal("trip", who.room_name);
            // Members are listed in join order.
            Assert.Equal(new[] { ann, bob }, who.room_user_id);
            IsNow(net.get_chatroom_speak(svr, room.room_id, "hello all"));
            IsNow(net.get_chatroom_speak_pic(svr, room.room_id, pic));
            IsNow(net.request_loc_group(svr, room.room_id));
            IsNow(net.msg_send_loc_group(room.room_id, ann + ":" + bob, "meet", 59.91, 10.75, 100, "2024/1/1 10:00", "2024/1/1 12:00"));
            net.get_chatroom_rename(svr, room.room_id, "trip 2");

            LogIn(ann);
            var got = net.get_chatroom_fetch(svr, "0");
            // The fetch returns every entry of ann's rooms after ref_mid 0, ann's own entries
            // included, in posting order.
            Assert.Equal(new[] { "join", "changeroomname", "join", "chat", "photo", "changeroomname" }, got.Select(m => m.type));
            Assert.Equal("hello all", got[3].text);
            Assert.Equal("trip 2", got[5].text);
            Assert.Equal(room.room_id, net.get_list_chatroom().Single().room_id);
            // The quit reply comes back as the bare err value, here "0".
            Assert.Equal("0", net.get_chatroom_quit(svr, room.room_id));
            Assert.Empty(net.get_list_chatroom());
            // "who" does not require membership, so ann can still read the room after leaving;
            // only bob remains.
            Assert.Equal(new[] { bob }, net.get_chatroom_who(svr, room.room_id).room_user_id);
        }

        [Fact]
        public void ChangePasswordChecksTheOldOne()
        {
            string ann = SignUp("ann");
            LogIn(ann);
            // Error -4 means the old password did not match.
            Assert.Equal("-4", Err(net.get_renew_password("wrong1", "newpass1")));
            Assert.Equal("0", Err(net.get_renew_password("secret1", "newpass1")));
            // Logging in with the new password proves the change was stored.
            Assert.Equal("0", LogIn(ann, "newpass1")["err"]);
        }

        [Fact]
        public void SaveProfilePictureAndStatusMessage()
        {
            string ann = SignUp("ann");
            LogIn(ann);
            Assert.Equal("0", Err(net.get_renew_info("Ann Lee", "Oslo", "5550101", "1990", "5", "17", "annie")));
            // The picture re-sends the info, which must be the one just saved.
            Assert.Equal("0", Err(net.get_renew_picture(pic)));
            Assert.Equal("0", Err(net.get_renew_status_msg("away")));
            var info = LogIn(ann);
            // The login reply is read back as a flat dictionary, with the birthday split into
            // three keys.
            Assert.Equal(new[] { "Ann Lee", "Oslo", "5550101", "1990", "5", "17", "annie", "away", pic },
                new[] { "fullname", "city", "phone_no", "birthday_year", "birthday_month", "birthday_day", "nickname", "status_msg", "picture" }.Select(k => info[k]));
        }

        [Fact]
        public void FailedRequestsGiveWhatTheCallersExpect()
        {
            // Nothing is expected to answer on loopback port 1. A failed quit then gives an empty
            // string.
            Assert.Equal("", net.get_chatroom_quit("127.0.0.1:1", "room1"));
            string url = http_lib.SOLVIRIO_URL;
            // Points the static account URL at a dead address for one call; finally puts it back
            // for the tests after.
            http_lib.SOLVIRIO_URL = "http://127.0.0.1:1";
            try
            {
                var status = net.get_status("bob");
                // A failed status lookup must still give login and logout times that parse and are
                // equal. Callers compare the two to decide whether the user is online.
                Assert.Equal(0, Convert.ToInt32(status.login_ts) - Convert.ToInt32(status.logout_ts));
            }
            finally { http_lib.SOLVIRIO_URL = url; }
        }
    }
}
