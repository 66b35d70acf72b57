// Stand-in for the portal server (not the real portal): start with --urls http://127.0.0.1:PORT.
PortalServer.Portal.Build(args).Run();
