/*
 * Tests the unlock flow and the password rules through the same model, rule wiring and command
 * that the window uses. StartupModel reinitializes Application and registers seven rules on the
 * password value. The unlock test then creates the account, checks that the server responds,
 * rejects a wrong password and accepts the right one. It relies on no account file existing when
 * it starts.
 */
using Fenbenix.Logging;
using MelviVex.DataLayer;
using MelviVex.Server.Commands;
using MelviVex.Server.Properties;
using MelviVex.Sheets;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace MelviVex.Server.Tests
{
  public class UnlockTests
  {
    /// <summary>
    /// The seven rules as MainWindow.Startup registers them.
    /// </summary>
    static MainModel StartupModel()
    {
      MelviVex.Application.Initialize(chainType: LWallet.ChainType.Mainnet);
      var model = new MainModel();
      var rules = MelviVex.Application.Tables.Rules;

      // Each rule ignores its argument and reads shared state instead. Its message is the property
      // name after the last dot, for example AccountExists.
      Validation<ErrorModel, ViewModelRule>.For(model.ErrorModel)
        .UseRule(model.View.Fields.Password.Value, new ViewModelRule(x => MelviVex.Application.Tables.Accounts.AccountExists))
        .UseRule(model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasValues))
        .UseRule(model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasLowers))
        .UseRule(model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasUppers))
        .UseRule(model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasNumbers))
        .UseRule(model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasNoSpaces))
        .UseRule(model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassLength8));
      return model;
    }

    [Fact]
    public async Task UnlockCreatesTheAccountThenVerifiesIt()
    {
      var model = StartupModel();
      var password = model.View.Fields.Password;
      await model.View.CreatePasswordControl(MelviVex.Application.UnlockAccountExists,
        x => Command.Execute(x, UnlockCommands.LoginAccount));
      // IsNew is true because the test folder holds no account file yet.
      Assert.True(password.IsNew);

      password.Value.Value = "weak";
      // weak has lowercase letters, no spaces and some length, so only uppers, digits and length
      // fail. AccountExists also fails because no account exists yet.
      Assert.Equal(new[] { "AccountExists", "PassHasUppers", "PassHasNumbers", "PassLength8" }, model.ErrorModel.Errors);

      password.Value.Value = "Strong1Password";
      // Only AccountExists remains, because validation ran before any submit created the account.
      Assert.Equal(new[] { "AccountExists" }, model.ErrorModel.Errors);

      password.Submit(password.Value.Value);
      Assert.True(MelviVex.Application.UnlockAccountExists);
      // Reading at level 0 moves the log's read position past every entry so far, so the later
      // reads see only what follows.
      Assert.Contains(AppLog.Default.Read(0), x => x.Text == "Unlocked");

      var response = await new HttpClient().GetAsync($"http://localhost:{Settings.Default.ListenPort}/none");
      // A 404 for a missing object shows that the unlock started the server.
      Assert.Equal(404, (int)response.StatusCode);

      // Only the case differs, so Verify fails and the command logs the warning alone.
      password.Submit("strong1password");
      Assert.Equal(new[] { "Wrong password" }, AppLog.Default.Read(3).Select(x => x.Text));

      password.Submit("Strong1Password");
      Assert.Contains(AppLog.Default.Read(0), x => x.Text == "Unlocked");
    }

    [Theory]
    [InlineData("", "PassHasValues PassHasLowers PassHasUppers PassHasNumbers PassLength8")]
    [InlineData("Abcdef1", "PassLength8")]
    [InlineData("Abcdefg1", "")]
    [InlineData("Abc def1", "PassHasNoSpaces")]
    [InlineData("ABCDEFG1", "PassHasLowers")]
    public void PasswordRulesNameWhatFails(string password, string failing)
    {
      var model = StartupModel();
      model.View.Fields.Password.Value.Value = password;
      var expected = failing.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      // AccountExists is left out because its result depends on whether the unlock test has
      // already run.
      Assert.Equal(expected, model.ErrorModel.Errors.Where(x => x != "AccountExists"));
    }
  }
}
