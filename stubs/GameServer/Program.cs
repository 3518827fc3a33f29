// Stand-in for the login server and the game server.
throw new System.NotImplementedException("server stand-in and login issue");
