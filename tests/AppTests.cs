/*
 * Runs the game through a GameHost from saved prefs and checks what it prints and keeps for the
 * app features around play: the pause and quit panels, sound and music settings, share, rate and
 * leaderboard, the AdMob and Audience Network ads, the remote config fetch and the DeleteAll
 * reset. Most tests save prefs with both tutorials passed through StartPlayed, build the host,
 * then send text commands with Run, which returns only what was printed since the previous call.
 * Quitting and calling Start again stands for a later launch reading the same prefs file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The app jobs around play: panels, settings, platform and services, run from the start.</summary>
public class AppTests : GameTest
{
    GameHost StartPlayed()
    {
        SavePrefs(Played());
        return Start();
    }

    [Fact]
    public void PausePanelOpensAndClosesAndRestartsTheGame()
    {
        GameHost host = StartPlayed();
        // Places dock block 0 on cell 3,3 so the restart below has a filled cell to clear.
        Run(host, "drag 0 3 3");

        Assert.Contains("PAUSE panel", Run(host, "click ControllerManager.OnClickPause"));
        // Escape closes the open pause panel rather than opening the quit popup.
        Assert.DoesNotContain("PAUSE panel", Run(host, "key escape"));
        Run(host, "click ControllerManager.OnClickPause");
        // After the restart the panel is gone, no dock slot prints as empty and cell 3,3 is back
        // to 0.
        string screen = Run(host, "click ControllerManager.OnClickRestart");

        Assert.DoesNotContain("PAUSE panel", screen);
        Assert.DoesNotContain("empty", screen);
        Assert.Equal(0, host.scene.grid.GetGridValue(3, 3));
    }

    [Fact]
    public void BackKeyOpensTheQuitPopupWhoseYesQuits()
    {
        GameHost host = StartPlayed();

        // With no panel open, escape opens the quit popup; a second escape closes it and a third
        // opens it again for the yes button.
        Assert.Contains("QUIT popup", Run(host, "key escape"));
        Assert.DoesNotContain("QUIT popup", Run(host, "key escape"));
        Run(host, "key escape");
        Assert.Contains("Game closed.", Run(host, "click ControllerManager.OnClickQuitYes"));
        Assert.True(host.Quit);
    }

    [Fact]
    public void SoundAndMusicTogglesAreKeptAcrossStarts()
    {
        GameHost host = StartPlayed();
        Run(host, "click UIManager.OnClickSound");
        // Sound was turned off first, so once music is muted both settings read off.
        Assert.Contains("Music off (muted), sound off", Run(host, "click UIManager.OnClickMusic"));
        Assert.True(host.scene.sound.soundFxSource.mute);
        Run(host, "quit");

        // The new host reads the same prefs file and still shows both off; one more music click
        // turns music back on.
        host = Start();
        Assert.Contains("Music off (muted), sound off", Run(host, "show"));
        Assert.Contains("Music on (playing", Run(host, "click UIManager.OnClickMusic"));
    }

    [Fact]
    public void ShareAndRateOpenThePlatformAndSkipTheInterstitialOnReturn()
    {
        Dictionary<string, object> prefs = Played();
        prefs[ConstantKey.HIGH_SCORE] = 321;
        SavePrefs(prefs);
        GameHost host = Start();

        // The share text carries the best score of 321 saved before the start.
        string share = Run(host, "click ControllerManager.OnClickShareFB");
        Assert.Contains("[Android] startActivity: action android.intent.action.SEND, type text/plain", share);
        Assert.Contains("android.intent.extra.TEXT=\"Come to play Block Puzzle Rotate, I got 321, Can you beat me? \"", share);
        Assert.DoesNotContain("interstitial shown", Run(host, "focus"));

        Assert.Contains("[Application] OpenURL https://play.google.com/store/apps/details?id=com.example.blockpuzzle", Run(host, "click ControllerManager.OnClickRateGG"));
        // Each trip out to the platform skips the interstitial on one return: after rating, the
        // first focus shows none and the second shows it.
        Assert.DoesNotContain("interstitial shown", Run(host, "focus"));
        Assert.Contains("[AdMob] interstitial shown", Run(host, "focus"));
    }

    [Fact]
    public void LeaderboardSignsInAndShowsOnTheFirstTapAndShowsAfterwards()
    {
        GameHost host = StartPlayed();

        // The first tap signs in to Play Games and then shows the leaderboard; the second tap
        // shows it without signing in again.
        string first = Run(host, "click ControllerManager.OnClickLeaderboard");
        Assert.Contains("[PlayGames] signed in", first);
        Assert.Contains("[PlayGames] leaderboard YOUR_LEADERBOARD_ID shown", first);
        string second = Run(host, "click ControllerManager.OnClickLeaderboard");
        Assert.DoesNotContain("signed in", second);
        Assert.Contains("[PlayGames] leaderboard YOUR_LEADERBOARD_ID shown", second);
    }

    [Fact]
    public void AdMobAndAudienceNetworkAdsShowWhereTheGameAsks()
    {
        SavePrefs(Played());
        // Built directly rather than through Start, whose Output call would discard the start-up
        // line for the AdMob banner.
        GameHost host = new GameHost(1);
        Assert.Contains("[AdMob] banner at Bottom loaded (admob-banner-unit)", Output());
        Assert.Contains("[AdMob] interstitial shown", Run(host, "click ControllerManager.OnClickPause"));

        Assert.Contains("Interstitial ad loaded.", Run(host, "click FBAdsManager.FBInit"));
        string banner = Run(host, "click FBAdsManager.ShowBanner");
        // Splitting on the failure text gives one more piece than there are matches, so this
        // asserts three failed Audience Network loads; after them the banner comes from AdMob and
        // admobCalled is set.
        Assert.Equal(3, banner.Split("[AudienceNetwork] banner load failed").Length - 1);
        Assert.Contains("[AdMob] banner at Bottom loaded", banner);
        Assert.True(host.scene.game.admobManager.admobCalled);
        // The Audience Network interstitial shows once; the second request finds no loaded ad.
        Assert.Contains("[AudienceNetwork] interstitial shown (fb-interstitial-placement)", Run(host, "click FBAdsManager.ShowInterstitial"));
        Assert.Contains("Ad not loaded.", Run(host, "click FBAdsManager.ShowInterstitial"));
    }

    [Fact]
    public void RemoteDefaultsAreSavedAfterTheFetchAndSavedRuleJsonReplacesTheBundledFile()
    {
        Dictionary<string, object> prefs = Played();
        // Rule and road map JSON saved before the start, as an earlier fetch would have left them.
        prefs[ConstantKey.CONFIG_RULE_03] = "{\"levels\":[{\"Rule3Config\":[{\"SpawnTime\":100,\"BlockIds\":\"1,2,3,4,5,6,7,8,9,10\"}]}]}";
        prefs[ConstantKey.CONFIG_RULE_01] = "{\"Rule_01\":{\"Count\":5,\"BlockIDs\":[3]}}";
        prefs[ConstantKey.CONFIG_RULE_02] = "{\"Rule_02\":{\"BlockIDs\":[9]}}";
        prefs[ConstantKey.ROAD_MAP] = "{\"RoadMap\":[{\"PlayTime_From\":0,\"PlayTime_To\":5,\"Level_Id\":0}]}";
        SavePrefs(prefs);
        GameHost host = Start();

        string screen = Run(host, "show");
        // The start deals three Singles and fills the rule 1 ids and count, the rule 2 ids and the
        // single road map entry from the saved strings.
        Assert.Contains("[0] Single", screen);
        Assert.Contains("[1] Single", screen);
        Assert.Contains("[2] Single", screen);
        Assert.Equal(new List<int> { 3 }, host.scene.spawn.blockIdsOfRule_01);
        Assert.Equal(5, host.scene.spawn.countToStartSpawnByRule_01);
        Assert.Equal(new List<int> { 9 }, host.scene.spawn.blockIdsOfRule_02);
        Assert.Single(host.scene.spawn.roadMaps);

        // The prefs file written after the start holds the remote defaults, among them an empty
        // CONFIG_RULE_03, so the rule 3 JSON used above was read before the fetch wrote over it.
        string saved = File.ReadAllText(prefsFile);
        Assert.Contains("\"BLOCK_ROTATION\": \"1\"", saved);
        Assert.Contains("\"SHOW_TUT_ROT_TIME\": \"3\"", saved);
        Assert.Contains("\"app_url\": \"https://play.google.com/store/apps/details?id=com.example.blockpuzzle\"", saved);
        Assert.Contains("\"CONFIG_RULE_03\": \"\"", saved);
    }

    [Fact]
    public void DeleteAllClearsTheSavedSettings()
    {
        GameHost host = StartPlayed();
        Run(host, "drag 0 3 3");

        // DeleteAll clears the prefs at once: the saved board string is already empty.
        Run(host, "click SaveConfigData.DeleteAll");
        Assert.Equal(string.Empty, PlayerPrefs.GetString(ConstantKey.CURRENT_GAME_GRID));
        Run(host, "quit");

        // With the tutorial flags gone, the next start opens tutorial one again.
        host = Start();
        Assert.Contains("tutorial hand", Run(host, "show"));
        Assert.True(host.scene.game.isTutorial);
    }
}
