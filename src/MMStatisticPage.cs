/*
 * Shows a main-menu page listing the real player's lifetime statistics as a vertically scrolling
 * carousel of title/value counters. Awake builds the header, icon and back button, creates one
 * TitledCounter per statistic through LoadItem, then hands the collected list to the carousel.
 * LoadItem records counters in _items in call order, and Update relies on that order: it rewrites
 * the first item, the play-time counter, on each frame. The other values are read once when the
 * page is created and do not refresh while it stays open.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMStatisticPage : MMPage
{
    private KButton _backButton;
    /// <summary>
    /// Counters in creation order; this order sets the carousel order, and index 0 must stay the
    /// play-time row that Update rewrites.
    /// </summary>
    private List<TitledCounter> _items;

    public MMStatisticPage()
    {
        _items = new List<TitledCounter>();
    }

    private void Awake()
    {
        CreateHeader(LangLibrary.GetText("Stats.Title"));
        KSprite pageIcon = new GameObject("PageIcon").AddComponent<KSprite>();
        pageIcon.transform.parent = this.transform;
        pageIcon.transform.localPosition = new Vector3(Help.ScreenCenter.x, this._guiTopLevel);
        pageIcon.Load("Atlases/MainMenu/MainMenu", "Stats");
        this._backButton = this.CreateBackButton();
        // Pressing back returns to the General page through the owning controller, which slides
        // this page out.
        this._backButton.OnPressed += delegate(object sender, System.EventArgs e)
		{
			base._mm.SwithToPage(MainMenuPages.General);
		};
        // The list area runs from 50 units below the header down to a fixed bottom of 180.
        float listTop = this._guiHeaderLevel - 50f;
        float listBottom = 180f;
        CarrouselListBox carrouselListBox = new GameObject("Scroll").AddComponent<CarrouselListBox>();
        Vector2 colliderSize = new Vector2(Help.ScreenSize.x * 0.8f, 0f);
        // Counts gained achievements so the Achievements row can show gained against total, e.g. 3
        // gained out of 20 gives "3 / 20".
        int gainedCount = 0;
        foreach (System.Collections.Generic.KeyValuePair<string, Alpha.Achievement> keyValuePair in Alpha.Player.RealPlayer.Achievements.All)
        {
            if (keyValuePair.Value.IsGained)
            {
                gainedCount++;
            }
        }
        // Loaded first with an empty value so it lands at _items[0]; Update fills in the running
        // time.
        this.LoadItem("Time", LangLibrary.GetText("Stats.TimeSpend"), string.Empty);
        this.LoadItem("BestInvasion", LangLibrary.GetText("Stats.BestInvasion"), Alpha.Player.RealPlayer.BestInvasion.ToString());
        this.LoadItem("LongestRule", LangLibrary.GetText("Stats.LongestRule"), Alpha.Player.RealPlayer.LongestRule.ToString());
        this.LoadItem("Turns", LangLibrary.GetText("Stats.Turns"), Alpha.Player.RealPlayer.TotalTurns.ToString());
        this.LoadItem("MoneyIncome", LangLibrary.GetText("Stats.MoneyIncome"), Help.FormatMoney(Alpha.Player.RealPlayer.TotalMoneyIncome));
        this.LoadItem("MoneySpend", LangLibrary.GetText("Stats.MoneySpend"), Help.FormatMoney(Alpha.Player.RealPlayer.TotalMoneySpend));
        this.LoadItem("Consul", LangLibrary.GetText("Stats.ConsulUsed"), Alpha.Player.RealPlayer.ConsulUsed.ToString());
        this.LoadItem("Revolutions", LangLibrary.GetText("Stats.Revolutions"), Alpha.Player.RealPlayer.Revolutions.ToString());
        this.LoadItem("Achievements", LangLibrary.GetText("Stats.AchievementsGained"), string.Format("{0} / {1}", gainedCount, Alpha.Player.RealPlayer.Achievements.All.Count));
        this.LoadItem("Audience", LangLibrary.GetText("Stats.Audience"), Alpha.Player.RealPlayer.AllAudienceCount.ToString());
        this.LoadItem("YesAnswers", LangLibrary.GetText("Stats.Yes"), Alpha.Player.RealPlayer.YesAnswers.ToString());
        this.LoadItem("NoAnswers", LangLibrary.GetText("Stats.No"), Alpha.Player.RealPlayer.NoAnswers.ToString());
        this.LoadItem("Bribes", LangLibrary.GetText("Stats.Bribes"), Alpha.Player.RealPlayer.TotalBribes.ToString());
        this.LoadItem("FactionsIncome", LangLibrary.GetText("Stats.FactionsIncome"), Alpha.Player.RealPlayer.FactionIncome.ToString());
        this.LoadItem("Banks", LangLibrary.GetText("Stats.Banks"), Alpha.Player.RealPlayer.Banks.ToString());
        this.LoadItem("Jails", LangLibrary.GetText("Stats.Jails"), Alpha.Player.RealPlayer.Jails.ToString());
        this.LoadItem("Agitprops", LangLibrary.GetText("Stats.Agitprops"), Alpha.Player.RealPlayer.Agitprops.ToString());
        this.LoadItem("OilDerricks", LangLibrary.GetText("Stats.OilDerricks"), Alpha.Player.RealPlayer.OilDerricks.ToString());
        this.LoadItem("OilMoney", LangLibrary.GetText("Stats.MoneyFromOil"), Help.FormatMoney(Alpha.Player.RealPlayer.MoneyFromOil));
        this.LoadItem("Jails", LangLibrary.GetText("Stats.FactionsJailed"), Alpha.Player.RealPlayer.TotalJails.ToString());
        this.LoadItem("PassionsAccepted", LangLibrary.GetText("Stats.PassionsAccepted"), Alpha.Player.RealPlayer.PopularPassionsAccepted.ToString());
        this.LoadItem("PassionsDeclined", LangLibrary.GetText("Stats.PassionsDeclined"), Alpha.Player.RealPlayer.PopularPassionsDeclined.ToString());
        this.LoadItem("WarsWon", LangLibrary.GetText("Stats.CardBattlesWon"), Alpha.Player.RealPlayer.CardBattlesWon.ToString());
        // Losses are derived as total battles minus battles won, e.g. 10 battles with 7 won shows
        // 3.
        this.LoadItem("WarsLoose", LangLibrary.GetText("Stats.CardBattlesLoose"), (Alpha.Player.RealPlayer.CardBattles - Alpha.Player.RealPlayer.CardBattlesWon).ToString());
        this.LoadItem("RegionsInvaded", LangLibrary.GetText("Stats.RegionsInvaded"), Alpha.Player.RealPlayer.RegionsInvaded.ToString());
        this.LoadItem("RegionsLeaved", LangLibrary.GetText("Stats.RegionsLeaved"), Alpha.Player.RealPlayer.RegionsLeaved.ToString());
        this.LoadItem("MayorsHired", LangLibrary.GetText("Stats.MayorsHired"), Alpha.Player.RealPlayer.MayorsHired.ToString());
        this.LoadItem("SecurityHired", LangLibrary.GetText("Stats.SecurityHired"), Alpha.Player.RealPlayer.SecurityHired.ToString());
        this.LoadItem("SecurityKilled", LangLibrary.GetText("Stats.SecurityKilled"), Alpha.Player.RealPlayer.SecurityKilled.ToString());
        this.LoadItem("RevoltsCrushed", LangLibrary.GetText("Stats.RevoltsCrushed"), Alpha.Player.RealPlayer.RevoltsCrushed.ToString());
        this.LoadItem("SuccededRevolts", LangLibrary.GetText("Stats.RevoltsSucceded"), Alpha.Player.RealPlayer.RevoltsSucceded.ToString());
        this.LoadItem("Cataclysms", LangLibrary.GetText("Stats.Cataclysms"), Alpha.Player.RealPlayer.Cataclysms.ToString());
        // The last counter is kept only to read an item height for the carousel spacing; each row
        // is assumed to share that size.
        TitledCounter lastItem = this.LoadItem("Plagues", LangLibrary.GetText("Stats.Plagues"), Alpha.Player.RealPlayer.Plagues.ToString());
        carrouselListBox.transform.parent = this.transform;
        // Centres the carousel vertically between listBottom and listTop, e.g. with a header level
        // of 650 the top is 600 and the centre is 180 + 420 * 0.5 = 390.
        carrouselListBox.transform.localPosition = new Vector3(Help.ScreenCenter.x, listBottom + (listTop - listBottom) * 0.5f, 0f);
        carrouselListBox.Orientation = CarrouselMenu.ScrollOrientation.Vertical;
        carrouselListBox.Style = CarrouselMenu.ScrollStyle.Round;
        // Spacing between rows is one item height plus 50, e.g. a 40-unit item gives a step of 90.
        carrouselListBox.DistanceStep = lastItem.Size.y + 50f;
        carrouselListBox.ScaleStep = 0.3f;
        colliderSize = Help.ScreenSize * 0.8f;
        // The touch area is 80% of the screen wide and five and a half steps tall, e.g. 5.5 * 90 =
        // 495 for a 90-unit step.
        colliderSize.y = carrouselListBox.DistanceStep * 5.5f;
        carrouselListBox.ColliderSize = colliderSize;
        carrouselListBox.AddChilds(this._items.ToArray());
        carrouselListBox.Load();
    }

    /// <summary>
    /// Creates a counter as its own GameObject, sets colour and title before Load and the value
    /// after it, and appends it to _items so the carousel and Update can find it.
    /// </summary>
    private TitledCounter LoadItem(string name, string title, string value)
    {
        TitledCounter titledCounter = new GameObject(name).AddComponent<TitledCounter>();
        titledCounter.TextColor = Color.white;
        titledCounter.TitleText = title;
        titledCounter.Load();
        titledCounter.Text = value;
        this._items.Add(titledCounter);
        return titledCounter;
    }

    /// <summary>
    /// Play time is the stored in-game ticks plus the ticks elapsed since the session began, so the
    /// counter keeps rising while the page is open.
    /// </summary>
    protected override void Update()
    {
        System.TimeSpan timeSpan = new System.TimeSpan(Alpha.Player.RealPlayer.InGameTicks + (System.DateTime.UtcNow.Ticks - AppDelegate.SessionTicks));
        // Hours use TotalHours so they are not wrapped at 24, e.g. 27 hours 5 minutes 3 seconds
        // shows "27:05:03"; minutes and seconds are padded to two digits.
        this._items[0].Text = string.Format("{0}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        base.Update();
    }
}
