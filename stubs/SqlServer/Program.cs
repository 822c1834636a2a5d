// Stands in for SQL Server: the stand-in server's entry point.
//
//   dotnet run --project stubs/SqlServer -- [--port 14330] [--database DIR] [--verbose]
//
// Starts a fresh in-memory SQLite database, loads every DIR/*.sql (name order, batches split on
// lines holding only GO), then listens on 127.0.0.1:PORT for TDS clients (System.Data.SqlClient)
// and prints "listening on 127.0.0.1:PORT". SIGTERM or Ctrl+C stops it.
//
// Layout: Tds/ (packets, tokens, login, RPC), Sql/ (lexer, parser, rewriter to SQLite, engine,
// catalog, functions). Schemas are not attached databases: `schema.object` is stored in the one
// database as "schema__object" (SQLite views cannot reach tables of other attached databases),
// `dbo.object` as "object". See Sql/Catalog.cs.
using System.Runtime.InteropServices;
using SqlServerStandIn.Sql;
using SqlServerStandIn.Tds;

namespace SqlServerStandIn;

public static class Program
{
    public static bool Verbose = Environment.GetEnvironmentVariable("SQLSTANDIN_VERBOSE") == "1";

    public static int Main(string[] args)
    {
        int port = 14330;
        string dbDir = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[++i]); break;
                case "--database": dbDir = args[++i]; break;
                case "--verbose": Verbose = true; break;
                default: Console.Error.WriteLine($"unknown argument {args[i]}"); return 2;
            }
        }
        dbDir ??= FindDatabaseDir();

        var engine = new Engine();
        int errors = 0;
        if (dbDir != null && Directory.Exists(dbDir))
        {
            foreach (var file in Directory.GetFiles(dbDir, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
            {
                int e = engine.RunScript(File.ReadAllText(file), Path.GetFileName(file));
                errors += e;
                Console.Error.WriteLine($"loaded {Path.GetFileName(file)}" + (e > 0 ? $" ({e} errors)" : ""));
            }
        }
        else Console.Error.WriteLine($"no database folder found ({dbDir ?? "Database/"}); starting empty");

        var server = new TdsServer(engine, port);
        server.Start();
        var cts = new CancellationTokenSource();
        // kept registered to the end: disposing them while a handler runs would let the default
        // handling (exit code 143) through
        var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; cts.Cancel(); });
        var intr = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; cts.Cancel(); });
        Console.WriteLine($"listening on 127.0.0.1:{server.Port}");
        Console.Out.Flush();
        _ = server.AcceptLoop(cts.Token);
        try { cts.Token.WaitHandle.WaitOne(); } finally { server.Stop(); }
        Console.Error.WriteLine("stopped");
        GC.KeepAlive(term); GC.KeepAlive(intr);
        return 0;
    }

    static string FindDatabaseDir()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            var d = new DirectoryInfo(start);
            for (int i = 0; d != null && i < 8; i++, d = d.Parent)
            {
                var cand = Path.Combine(d.FullName, "Database");
                if (Directory.Exists(cand) && Directory.Exists(Path.Combine(d.FullName, "stubs"))) return cand;
            }
        }
        return null;
    }
}
