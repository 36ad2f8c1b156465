// Stand-in for the Windows host: one user's prefs.js in the sample install.
user_pref("mail.identity.useremail", "alice@campus.example");
user_pref("network.hosts.pop_server", "copland.campus.example");
user_pref("network.hosts.smtp_server", "copland.campus.example");
