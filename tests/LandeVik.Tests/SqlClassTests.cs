using System;
using System.IO;
using System.Text;
using SQL_LIB;
using Xunit;

namespace LandeVik.Tests
{
    // Each test takes its own login id: the store keeps no state but the files are shared.
    public class SqlClassTests
    {
        readonly sql_class sql = new sql_class();
        /// <summary>
        /// The id is "t" plus 32 hex digits, unique per test so no two tests touch the same files.
        /// </summary>
        static string NewId() { return "t" + Guid.NewGuid().ToString("N"); }

        [Fact]
        public void Login_settings_are_written_and_read_encrypted()
        {
            sql.write_setup("save_id", "1");
            sql.write_setup("s_id", "bob");
            sql.write_setup("s_ps", "pw-secret");
            Assert.Equal("1", sql.get_setup("save_id"));
            Assert.Equal("bob", sql.get_setup("s_id"));
            Assert.Equal("pw-secret", sql.get_setup("s_ps"));
            // Writing an empty value clears the setting; it reads back as empty.
            sql.write_setup("s_id", "");
            Assert.Equal("", sql.get_setup("s_id"));
            string file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\db\\setup.db";
            string raw = Encoding.ASCII.GetString(File.ReadAllBytes(file));
            // Without the SQLite header the whole file is encrypted, not just the stored values.
            Assert.DoesNotContain("SQLite format 3", raw);
            Assert.DoesNotContain("pw-secret", raw);
        }

        [Fact]
        public void Chat_history_is_read_back_in_order()
        {
            string me = NewId();
            // The arguments are owner, contact, sender, text, json_msg, ref_mid, type and ts;
            // msg_status is always empty from this call.
            sql.add_new_msg(me, "amy", me, "hi", "", "", "chat", "100");
            sql.add_new_msg(me, "amy", "amy", "yo", "{\"a\":1}", "m7", "photo", "200");
            var h = sql.get_data_sqlite(me, "amy");
            Assert.Equal(2, h.Count);
            Assert.Equal(new[] { me, "hi", "100", "", "", "", "chat" },
                new[] { h[0].id, h[0].message, h[0].ts, h[0].json_msg, h[0].ref_mid, h[0].msg_status, h[0].type });
            Assert.Equal(new[] { "amy", "yo", "200", "{\"a\":1}", "m7", "", "photo" },
                new[] { h[1].id, h[1].message, h[1].ts, h[1].json_msg, h[1].ref_mid, h[1].msg_status, h[1].type });
            // A contact with no history gives an empty list rather than an error.
            Assert.Empty(sql.get_data_sqlite(me, "ben"));
        }

        [Fact]
        public void Group_history_is_read_back_in_order()
        {
            string me = NewId();
            Assert.Empty(sql.get_data_sqlite_group(me, "r1"));
            sql.add_new_msg_group(me, "r1", "r1", me, "hello", "", "", "chat", "100");
            sql.add_new_msg_group(me, "r1", "r1", "amy", "", "", "", "findloc", "200");
            var h = sql.get_data_sqlite_group(me, "r1");
            Assert.Equal(new[] { me + "|hello|100|chat", "amy||200|findloc" },
                h.ConvertAll(m => m.id + "|" + m.message + "|" + m.ts + "|" + m.type));
            // Group and direct histories with the same name are kept apart.
            Assert.Empty(sql.get_data_sqlite(me, "r1"));
        }

        [Fact]
        public void Clearing_empties_only_that_history()
        {
            string me = NewId();
            sql.add_new_msg(me, "c1", me, "a", "", "", "chat", "1");
            sql.add_new_msg_group(me, "c1", "c1", me, "b", "", "", "chat", "1");
            sql.drop_table(me, "c1");
            Assert.Empty(sql.get_data_sqlite(me, "c1"));
            // Dropping the direct history leaves the group history of the same name.
            Assert.Single(sql.get_data_sqlite_group(me, "c1"));
            sql.drop_table_group(me, "c1");
            Assert.Empty(sql.get_data_sqlite_group(me, "c1"));
            // After a drop, adding to that history works again.
            sql.add_new_msg(me, "c1", me, "c", "", "", "chat", "2");
            Assert.Equal("c", sql.get_data_sqlite(me, "c1")[0].message);
            // Dropping a history that never existed does not throw.
            sql.drop_table(me, "new");
            sql.drop_table_group(me, "new");
            Assert.Empty(sql.get_data_sqlite(me, "new"));
            Assert.Empty(sql.get_data_sqlite_group(me, "new"));
        }

        [Fact]
        public void Unread_counters_are_kept_per_contact()
        {
            string me = NewId();
            sql.init_counter_db(me, "amy");
            sql.init_counter_db(me, "ben");
            Assert.Equal("0", sql.get_msg_counter(me, "amy"));
            sql.set_msg_counter(me, "amy", "3");
            // Initialising an existing counter keeps its value.
            sql.init_counter_db(me, "amy");
            Assert.Equal("3", sql.get_msg_counter(me, "amy"));
            Assert.Equal("0", sql.get_msg_counter(me, "ben"));
        }

        [Fact]
        public void Contact_map_data_is_stored()
        {
            string me = NewId();
            sql.init_map(me);
            var m = sql.get_map(me, "amy");
            // A contact never stored comes back with its id and empty fields.
            Assert.Equal(new[] { "amy", "", "", "" }, new[] { m.id, m.pic_str, m.lat, m.lon });
            sql.set_map_loc(me, "amy", "25.03", "121.56");
            sql.set_map_pic(me, "amy", "cGlj");
            sql.set_map_pic(me, "ben", "YmVu");
            m = sql.get_map(me, "amy");
            Assert.Equal(new[] { "amy", "cGlj", "25.03", "121.56" }, new[] { m.id, m.pic_str, m.lat, m.lon });
            Assert.Equal("YmVu", sql.get_map(me, "ben").pic_str);
        }

        [Fact]
        public void Last_map_position_is_stored()
        {
            string me = NewId();
            // With no saved position the zoom is 15.
            Assert.Equal(15, sql.get_last_loc(me).zoom);
            sql.set_last_loc(me, "25.03", "121.56", 12);
            var l = sql.get_last_loc(me);
            Assert.Equal(new[] { "25.03", "121.56", "12" }, new[] { l.lat, l.lon, l.zoom.ToString() });
        }

        // Under Mono '\' is no separator, so "..\x" and "../x" only make odd file names; "/../x" climbs.
        [Fact]
        public void Ids_climbing_out_of_the_folder_are_refused()
        {
            string me = NewId(), bad = "/../" + NewId();
            string db = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\db\\";
            Assert.Equal("o_path", Assert.Throws<ArgumentException>(() => sql.add_new_msg(bad, "amy", bad, "x", "", "", "chat", "1")).ParamName);
            Assert.Throws<ArgumentException>(() => sql.get_data_sqlite_group(me, bad));
            // The refused id left no folder or file behind outside the store.
            Assert.False(Directory.Exists(Path.GetFullPath(db + bad)));
            Assert.False(File.Exists(Path.GetFullPath(db + me + "\\" + bad + "_msg_group.db")));
        }
    }
}
