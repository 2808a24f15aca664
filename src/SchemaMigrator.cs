/*
 * Brings a local SQLite database's schema up to the version in currentVersion, using the Surumler
 * table as its record of which version is applied. UpgradeAsync takes one of three paths. When
 * Exists() is false, it creates the schema and stamps it with currentVersion. When IsFileSmall()
 * is true, it hands off to Run, which deletes the database file and calls UpgradeAsync again.
 * Otherwise it reads the highest stored version, applies each numbered step from there upward and
 * writes progress rows to Surumler, with ColumnExists guarding the later column additions.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Dapper;

/// <summary>
/// Relies on members inherited from LocalDatabase (CreateConnection, Exists, EnsureCreated,
/// IsFileSmall, ExecuteAsync, DeleteDatabaseFile); the code here only orders those calls.
/// </summary>
internal sealed class SchemaMigrator : LocalDatabase
{
    /// <summary>
    /// Both the stamp for a new database and the point where the step chain ends. The steps carry a
    /// database from 1 to 25, so a new step needs a block for its number and a matching raise of
    /// this value.
    /// </summary>
    private readonly int currentVersion = 25;
    public SchemaMigrator() { }
    /// <summary>
    /// Any exception ends the method quietly through the outer catch, which skips the remaining
    /// steps and inserts. For example, if step 23 throws, the highest stored row is 22, written
    /// after step 21. The next call resumes at 22, whose ColumnExists check skips the column
    /// already added.
    /// </summary>
    public async Task UpgradeAsync()
    {
        // Only the version read and the ColumnExists checks use this connection; it is disposed
        // when the method leaves the block.
        using (var connection = CreateConnection())
        {
            try
            {
                // On a new database, the single inserted row marks the schema as already at
                // currentVersion, so none of the steps run.
                if (!Exists()) // veritabanı kurulmamışsa kurar
                {
                    EnsureCreated();
                    await ExecuteAsync("insert into Surumler(surum) VALUES (" + currentVersion + ")", null);
                }
                else if (IsFileSmall())
                {
                    // Run calls UpgradeAsync without awaiting it, so this call can finish before
                    // the rebuild does.
                    Run();
                }
                else
                {
                    // Each step chain inserts a row, so the highest stored version is the current
                    // one. An empty table gives 0.
                    int version = connection.Query<int>("Select Surum from Surumler").DefaultIfEmpty().Max();
                    // A stored version above 25 also enters here, but it matches no step, so only
                    // the two unconditional inserts run, and both write that same number again.
                    if (version != currentVersion) // içerden okunan sürüm şuandaki sürümden farklıysa
                    {
                        // An empty Surumler reads as 0, which is treated as 1 so that the chain
                        // starts at the first step.
                        if (version == 0)
                            version++;
                        // The steps are separate ifs rather than else-ifs, and each ends by
                        // incrementing version, so control falls through every later step in
                        // order. For example, stored 17 runs steps 17 and 18, then 19 through 24,
                        // and ends at 25.
                        if (version == 1)
                        {
                            await ExecuteAsync("ALTER TABLE Stoklar RENAME COLUMN \"Fiyat\" TO \"Maliyet\"", null);
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"Etiket Yolu\" TEXT Default \"SetupFiles\\\\Zebera\\\\Etiket.prn\"", null);
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"Etiket Yolu2\" TEXT Default \"SetupFiles\\\\Zebera\\\\Etiket.prn\"", null);
                            version++;
                        }
                        if (version == 2)
                        {
                            await ExecuteAsync("ALTER TABLE ADD column \"KullanilanArabirim\" TEXT Default \"mbakkal\"", null);
                            version++;
                        }

                        if (version == 3)
                        {
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"VarsayilanCihaz\" TEXT Default \"Muhborintika\"", null);
                            await ExecuteAsync(CallerCheck.anw(1061147808), null);
                            await ExecuteAsync(CallerCheck.anw(1061147677), null);
                            await ExecuteAsync(CallerCheck.anw(1061147726), null);
                            version++;
                        }

                        if (version == 4)
                        {
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"VarsayilanArabirim\" TEXT Default \"Norveç\"", null);
                            version++;
                        }

                        if (version == 5)
                        {
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"ArkaPlanRengi\" TEXT Default \"MeviGri\" ", null);
                            version++;
                        }

                        if (version == 6)
                        {
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"YaziRengi\" TEXT Default \"Beyaz\" ", null);
                            await ExecuteAsync(CallerCheck.anw(1061153656), null);
                            version++;
                        }

                        if (version == 7)
                        {
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"ArkaPlanRengi\" TEXT Default \"MeviGri\" ", null);
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"YaziRengi\" TEXT Default \"Beyaz\" ", null);
                            version++;
                        }

                        if (version == 8)
                        {
                            await ExecuteAsync("ALTER TABLE \"Kullanicilar\" ADD \"Is\" TEXT Default \"Genel Müdür\"", null);
                            version++;
                        }

                        if (version == 9)
                        {
                            await ExecuteAsync("ALTER TABLE \"Kullanicilar\" ADD \"FaturaYaziciAdi\" TEXT Default \"Microsoft Print to PDF\"", null);
                            version++;
                        }

                        if (version == 10)
                        {
                            await ExecuteAsync("ALTER TABLE \"Kullanicilar\" ADD \"TakipNot\" TEXT", null);
                            await ExecuteAsync(CallerCheck.anw(1061153074), null);
                            version++;
                        }

                        if (version == 11)
                        {
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"Etiket En\" REAL Default 100 ", null);
                            await ExecuteAsync(CallerCheck.anw(1061152937), null);
                            await ExecuteAsync(CallerCheck.anw(1061152798), null);
                            version++;
                        }

                        if (version == 12)
                        {
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"Etiket Boy\" REAL Default 100", null);
                            await ExecuteAsync(CallerCheck.anw(1061154697), null);
                            await ExecuteAsync(CallerCheck.anw(1061154801), null);
                            version++;
                        }

                        if (version == 13)
                        {
                            await ExecuteAsync("ALTER TABLE ProgramAyarlar ADD column \"Etiket Offset\" REAL Default 0", null);
                            version++;
                        }

                        if (version == 14)
                        {
                            // A SQLiteException from this column add, such as SQLite's error for a
                            // column that already exists, is discarded so that the next statement
                            // and later steps still run.
                            try
                            {
                                await ExecuteAsync("ALTER TABLE Uretimler ADD column \"Alt Grup\" TEXT", null);
                            }
                            catch (SQLiteException)
                            {
                            }
                            await ExecuteAsync(CallerCheck.anw(1061154522), null);
                            version++;
                        }

                        if (version == 15)
                        {
                            await ExecuteAsync("ALTER TABLE Uretimler ADD column \"Ust Grup\" TEXT", null);
                            version++;
                        }

                        if (version == 16)
                        {
                            await ExecuteAsync("ALTER TABLE Kasalar ADD column \"KasaSatisFiyatiKdvli\" INTEGER Default \"0\"", null);
                            version++;
                        }

                        if (version == 17)
                        {
                            await ExecuteAsync("ALTER TABLE Kasalar ADD column \"KasaResimYolu\" TEXT", null);
                            version++;
                        }

                        if (version == 18)
                        {
                            await ExecuteAsync("ALTER TABLE AraToplamlar ADD column \"AraToplamStokAdi\" TEXT", null);
                            version++;
                        }

                        // Checkpoint after the unguarded steps. It records the version reached so
                        // far, which is 19 when the chain started at or below 18. A failure in
                        // steps 19 and later then resumes from here rather than replaying earlier
                        // ALTERs.
                        await ExecuteAsync("insert into Surumler(surum) VALUES (" + version + ")", null);

                        // From this step on, most column additions are guarded by ColumnExists, so
                        // repeating a step after a partial failure skips columns that are already
                        // present.
                        if (version == 19)
                        {
                            if (!ColumnExists(connection, CallerCheck.anw(1061154102), CallerCheck.anw(1061154104)))
                                await ExecuteAsync(CallerCheck.anw(1061154134), null);

                            if (!ColumnExists(connection, CallerCheck.anw(1061153945), CallerCheck.anw(1061153934)))
                                await ExecuteAsync(CallerCheck.anw(1061153954), null);

                            version++;
                            // Steps 19 to 21 each record their own row as soon as they finish.
                            // Steps 22 to 24 record nothing until the final insert.
                            await ExecuteAsync("insert into Surumler(surum) VALUES (" + version + ")", null);
                        }

                        if (version == 20)
                        {
                            if (!ColumnExists(connection, CallerCheck.anw(1061154102), CallerCheck.anw(1061153822)))
                                await ExecuteAsync(CallerCheck.anw(1061153803), null);

                            if (!ColumnExists(connection, CallerCheck.anw(1061154102), CallerCheck.anw(1061153917)))
                                await ExecuteAsync(CallerCheck.anw(1061151636), null);

                            version++;
                            await ExecuteAsync("insert into Surumler(surum) VALUES (" + version + ")", null);
                        }

                        if (version == 21)
                        {
                            if (!ColumnExists(connection, CallerCheck.anw(1061154102), CallerCheck.anw(1061151680)))
                                await ExecuteAsync(CallerCheck.anw(1061151741), null);

                            if (!ColumnExists(connection, CallerCheck.anw(1061154102), CallerCheck.anw(1061151520)))
                                await ExecuteAsync(CallerCheck.anw(1061151559), null);

                            await ExecuteAsync(CallerCheck.anw(1061151412), null);
                            version++;
                            await ExecuteAsync("insert into Surumler(surum) VALUES (" + version + ")", null);
                        }

                        if (version == 22)
                        {
                            if (!ColumnExists(connection, CallerCheck.anw(1061153945), CallerCheck.anw(1061151449)))
                                await ExecuteAsync(CallerCheck.anw(1061151458), null);

                            version++;
                        }

                        if (version == 23)
                        {
                            await ExecuteAsync(CallerCheck.anw(1061151300), null);
                            await ExecuteAsync(CallerCheck.anw(1061151113), null);
                            version++;
                        }

                        if (version == 24)
                        {
                            if (!ColumnExists(connection, CallerCheck.anw(1061153945), CallerCheck.anw(1061151202)))
                                await ExecuteAsync(CallerCheck.anw(1061150982), null);

                            version++;
                        }

                        // Writes the version reached, which is 25 when every step ran. Because the
                        // version read takes Max, the extra rows from the checkpoints do not
                        // change the result.
                        await ExecuteAsync("insert into Surumler(surum) VALUES (" + version + ")", null);
                    }
                }

            }
            catch { }

        }

    }
    private bool ColumnExists(SQLiteConnection connection, string table, string column)
    {
        foreach (var row in connection.Query("PRAGMA table_info(" + table + ")"))
        {
            // Each row is Dapper's dynamic result, and its name field holds the column name. The
            // comparison ignores case, matching SQLite's case-insensitive identifiers.
            if (string.Equals((string)row.name, column, System.StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Deletes the database file and starts UpgradeAsync again. The returned task is discarded, so
    /// Run returns as soon as UpgradeAsync first yields.
    /// </summary>
    public void Run()
    {
        try
        {
            DeleteDatabaseFile();
            UpgradeAsync();
        }
        catch { throw new Exception(); }
    }
}
