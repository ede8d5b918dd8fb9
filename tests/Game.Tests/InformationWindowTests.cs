using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The information window, from the start as a player types it: in a new game with a craft home
/// (a forge), walked home, the pointer rests on a resource, the map place, a shut build button, the forge's shut
/// level-up button and its shut make button, each showing what the code computed for it; leaving shuts it.</summary>
public class InformationWindowTests
{
    static DateFile D { get { return DateFile.instance; } }
    /// <summary>
    /// Sends a pointer enter with an empty argument, then returns the screen text as "show" prints
    /// it.
    /// </summary>
    static string Rest(string thing) { return Play.Then(thing + ".OnPointerEnter \"\"", "show"); }
    static void Leave(string thing)
    {
        // Leaving must both hide the window and drop its name line from the screen text, so a
        // stale label cannot pass.
        string shown = Play.Then(thing + ".OnPointerExit \"\"", "show");
        Assert.False(WindowManage.instance.informationWindow.activeSelf);
        Assert.DoesNotContain("informationName", shown);
    }

    [Fact]
    public void PointerOverAThingShowsWhatTheCodeComputed()
    {
        Home.NewGameAtHome("NewGame.homeTypToggles[1].isOn = true");
        const string window = "WindowManage/informationWindow/";

        // the stone at the top: what it is and how much the home can hold
        string stone = Rest("Resource,2");
        Assert.Contains(window + "informationName: Stone", stone);
        // The total is recomputed from the same GetMaxResource call the game uses, so the test
        // follows that value instead of fixing a number.
        Assert.Contains(window + "informationMassage: How much stone there is. /  / Total: " + (1000 + UIDate.instance.GetMaxResource()), stone);
        Leave("Resource,2");

        // the place the hero stands: its name and its resources, culture and safety
        int[] resource = D.GetPlaceResource(Home.Part, Home.Place);
        string place = Rest($"WorldMapSystem.worldMapPlaces[{Home.Place}]");
        // The window name is map fields 98 and 0 of the home place, joined by " / ".
        Assert.Contains(window + "informationName: " + D.GetNewMapDate(Home.Part, Home.Place, 98) + " / " + D.GetNewMapDate(Home.Part, Home.Place, 0), place);
        Assert.Contains($"· Food：{resource[0]} / · Wood：{resource[1]}", place);
        Assert.Contains($"· Culture：{resource[6]} / · Safety：{resource[7]}", place);
        Leave($"WorldMapSystem.worldMapPlaces[{Home.Place}]");

        // a farm on an empty lot with more manpower than there is: the shut button says why; open, it shows nothing
        Play.Then("WorldMapSystem.InToPlaceHome", "wait 1");
        // Takes the first lot whose first value is 0, an empty lot. First throws if the home has
        // none.
        Home.Open(Home.Lots.First(kv => kv.Value[0] == 0).Key);
        // Raising manpower past what there is shuts the build button, and its window then says
        // why.
        string build = Play.Then("HomeSystem.UesMenpowerUp1", "HomeSystem.canBuildingButton.OnPointerEnter \"\"", "show");
        Assert.Contains(window + "informationName: Build", build);
        Assert.Contains(window + "informationMassage: Not enough manpower", build);
        Leave("HomeSystem.canBuildingButton");
        // Back within the manpower, the button is open, and entering it shows no window at all.
        Play.Then("HomeSystem.UesMenpowerDown1", "HomeSystem.canBuildingButton.OnPointerEnter \"\"");
        Assert.False(WindowManage.instance.informationWindow.activeSelf);

        // the forge: no stone to go up, no tool to make with
        Home.Open(Home.Building(1003));
        string up = Play.Then("HomeSystem.UpdateBuildingUpWindow", "HomeSystem.buildingUpCanBuildingButton.OnPointerEnter \"\"", "show");
        Assert.Contains(window + "informationMassage: Not enough resources", up);
        Leave("HomeSystem.buildingUpCanBuildingButton");
        string make = Play.Then("MakeSystem.ShowMakeWindow", "wait 1", "MakeSystem.startWorkButton[0].OnPointerEnter \"\"", "show");
        Assert.Contains(window + "informationName: Make", make);
        Assert.Contains(window + "informationMassage: No tool", make);
        Leave("MakeSystem.startWorkButton[0]");
        // Checks errors over the whole walk, not just the last step.
        Assert.Empty(Engine.Errors);
    }
}
