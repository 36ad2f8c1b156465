// Stand-in for the Windows host: another user's prefs.js, one folder deeper.
user_pref("mail.identity.useremail", "bob@campus.example");
user_pref("network.hosts.pop_server", "strauss.campus.example");
user_pref("network.hosts.smtp_server", "strauss.campus.example");
