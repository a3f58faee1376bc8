// Stand-in server: see StubServer.cs.
var server = RentaVik.Stubs.Server.StubServer.Build(args);
await server.App.RunAsync();
