// Stand-in for the Windows host: the staged preferences that Configure appends to each prefs.js.
user_pref("mail.server_type", 0);
user_pref("mail.leave_on_server", true);
