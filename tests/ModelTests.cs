/*
 * These tests edit the project model through AGP on SQLite: master/detail links, custom scripts,
 * code base entries, locales and language phrases. Most tests make their changes, call
 * TestEnv.Reopen, and assert afterwards, so they check state that carries over reopening. Failed
 * calls return false or an empty value, and some also leave a message in ProjErr.
 */
using System;
using System.IO;
using DORLERO;
using Xunit;

public class ModelTests
{
    static AGP Shop() => TestEnv.WithSqlite(out _);

    [Fact]
    public void MasterDetail()
    {
        var agp = Shop();
        Assert.True(agp.AddMasterDetail("customers", "orders"));
        Assert.True(agp.AddMasterDetailRelation("customers", "orders", "id", "customer_id"));
        // A second relation with the same detail field but a different master field is kept, which
        // is why FieldCount is 2 below.
        Assert.True(agp.AddMasterDetailRelation("customers", "orders", "name", "customer_id"));
        Assert.True(agp.AddMasterDetailRelation("orders", "customers", "id", "id")); // no such pair: ignored
        Assert.True(agp.AddMasterDetail("", "orders")); // empty name: nothing added
        agp = TestEnv.Reopen(agp);
        // Only one link exists, so the reversed pair and the empty name created nothing.
        Assert.Equal(1, agp.Project.MasterDetailCount);
        var md = agp.Project.MasterDetailItem("customers", "orders");
        Assert.Equal(1, md.Seq);
        Assert.Equal(2, md.FieldCount);
        Assert.Equal("customer_id", md.DetailField(1));
        Assert.True(agp.DeleteMasterDetailRelation("customers", "orders", "id", "customer_id"));
        // Deleting the id relation leaves exactly one relation, the one from name.
        Assert.Equal("name", Assert.Single(md.Relations).MasterField);
        Assert.True(agp.DeleteMasterDetail("customers", "orders"));
        Assert.Equal(0, agp.Project.MasterDetailCount);
        foreach (var detail in new[] { "orders", "customers" }) // two relations of one master to a field the database lacks
            Assert.True(agp.AddMasterDetail("customers", detail) && agp.AddMasterDetailRelation("customers", detail, "id", "nosuch"));
        agp.SynchronizeDB(false, false);
        // SynchronizeDB drops links whose fields the database lacks, taking the count from 2 to 0.
        Assert.Equal(0, agp.Project.MasterDetailCount);
    }

    [Fact]
    public void CustomScripts()
    {
        var agp = Shop();
        Assert.True(agp.AddCustomScript("Server", "Table", "Row_Inserting", "", "customers", "", "return true;"));
        Assert.True(agp.AddCustomScript("Server", "Global", "Page_Loading", "list", "orders", "", "// global"));
        Assert.False(agp.AddCustomScript("Server", "Table", "", "", "customers", "", "x")); // empty name
        Assert.True(agp.SetGenerateCode("header", "<?php // header ?>"));
        Assert.True(agp.SetCustomScriptCode("Client", "Table", "Form_CustomValidate", "return true;", "add", "orders"));
        agp = TestEnv.Reopen(agp);
        Assert.Equal("return true;", agp.GetCustomScript("Server", "Table", "Row_Inserting", "", "customers", ""));
        // A table the project lacks gives an empty string, not null.
        Assert.Equal("", agp.GetCustomScript("Server", "Table", "Row_Inserting", "", "nosuch", "")); // unknown table
        // Lowercase type, kind and name still find the entry, so these match regardless of case.
        Assert.Equal("// global", agp.GetCustomScript("server", "global", "page_loading", "", "", "")); // global: keys ignored
        Assert.Equal("<?php // header ?>", agp.GetGenerateCode("header", ""));
        // "Add" finds the code stored under "add", so the page name also matches regardless of
        // case.
        Assert.Equal("return true;", agp.GetCustomScriptCode("Client", "Table", "Form_CustomValidate", "Add", "orders"));
        Assert.True(agp.UpdateCustomScript("Server", "Table", "Row_Inserting", "", "customers", "", "return false;"));
        Assert.Equal("return false;", agp.GetCustomScriptCode("Server", "Table", "Row_Inserting", "", "customers"));
        Assert.False(agp.UpdateCustomScript("Server", "Table", "Row_Inserting", "", "nosuch", "", "x"));
        Assert.True(agp.DeleteCustomScript("Server", "Table", "Row_Inserting", "", "customers", ""));
        Assert.False(agp.DeleteCustomScript("Server", "Table", "Row_Inserting", "", "customers", ""));
        // Three entries remain: the global Page_Loading, the header code and the client
        // Form_CustomValidate.
        Assert.Equal(3, agp.Project.ScriptCount);
    }

    [Fact]
    public void CodeBase()
    {
        // The CodeBase registry value must point at the file before the project is created.
        TestEnv.SetReg(TestEnv.General, "CodeBase", Path.Combine(TestEnv.App, "src", "codebase.xml"));
        var agp = Shop();
        Assert.True(agp.CodeBaseExist("Server", "Global", "Page_Loading"));
        Assert.Contains("function Page_Loading()", agp.LoadCodeBase("Server", "Global", "Page_Loading"));
        // Language entries take a language id, and the result is the phrase element's text.
        Assert.Equal("<phrase id=\"hello\" value=\"Hello\"/>", agp.LoadCodeBase("Server", "Language", "Hello", "en-US"));
        Assert.False(agp.CodeBaseExist("Server", "Language", "Hello", "fr-FR")); // language not in the project
        Assert.False(agp.CodeBaseExist("Server", "Global", "NoSuchCode"));
        Assert.Null(agp.LoadCodeBase("Server", "Global", "NoSuchCode"));
        agp = TestEnv.Reopen(agp);
        // After Reopen the en-US entry is still found.
        Assert.True(agp.CodeBaseExist("Server", "Language", "Hello", "en-US"));
    }

    [Fact]
    public void Locales()
    {
        var agp = Shop();
        Assert.True(agp.SaveLocale("fr-FR", "{\"decimal_point\":\",\",\"thousands_sep\":\" \"}"));
        Assert.True(agp.SaveLocale("de-DE", "{\"decimal_point\":\",\"}"));
        // After this call fr-FR keeps only decimal_point, as LoadLocale shows below.
        Assert.True(agp.SaveLocale("fr-FR", "{\"thousands_sep\":null}")); // null removes
        Assert.False(agp.SaveLocale("", "{}"));
        // Text that is not valid JSON makes the call return false and sets ProjErr.
        Assert.False(agp.SaveLocale("it-IT", "not json"));
        Assert.NotEqual("", agp.ProjErr);
        agp = TestEnv.Reopen(agp);
        // GetLocales joins the ids with commas in the order they were first added.
        Assert.Equal("fr-FR,de-DE", agp.GetLocales());
        // Locale ids match regardless of case, and an unknown id gives an empty string.
        Assert.Equal("{\"decimal_point\":\",\"}", agp.LoadLocale("FR-fr"));
        Assert.Equal("", agp.LoadLocale("it-IT"));
        Assert.True(agp.DeleteLocale("de-de"));
        // The locale is already gone, so a second delete returns false.
        Assert.False(agp.DeleteLocale("de-DE"));
        Assert.False(agp.DeleteLocale(""));
        Assert.Equal("fr-FR", agp.GetLocales());
    }

    [Fact]
    public void LanguagePhrases()
    {
        var agp = Shop();
        agp.Project.Language.SetTablePhrase("en-US", "customers", "TblCaption", "Clients");
        agp.Project.Language.SetFieldPhrase("en-US", "orders", "amount", "FldCaption", "Total");
        var file = Path.Combine(TestEnv.TempDir(), "phrases.xml");
        Assert.True(agp.SaveLanguagePhrasesToFile(file));
        // Reopening a fresh Shop gives a project without these phrases, so whatever is found later
        // came from the file.
        agp = TestEnv.Reopen(Shop());
        Assert.True(agp.LoadLanguagePhrasesFromFile(file));
        agp = TestEnv.Reopen(agp);
        Assert.Equal("Clients", agp.Project.Language.GetTablePhrase("en-US", "customers", "TblCaption"));
        Assert.Equal("Total", agp.Project.Language.GetFieldPhrase("en-US", "orders", "amount", "FldCaption"));
        // A missing file returns false and leaves a message in ProjErr.
        Assert.False(agp.LoadLanguagePhrasesFromFile(Path.Combine(TestEnv.TempDir(), "none.xml")));
        Assert.NotEqual("", agp.ProjErr);
    }
}
