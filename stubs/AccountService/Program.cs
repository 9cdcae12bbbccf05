// Stand-in for the launchers' account service (launcher.example): accounts, characters, news,
// game servers, skins, presets, the Yggdrasil sign-in, the version files the CmlLib stand-in
// reads, and the Minecraft Server List Ping of its servers. State lives in memory, seeded from
// the data folder.
await AccountService.App.Build(args).RunAsync();
