/*
 * Renders the master's menu with one button per page mode, and highlights the button whose mode
 * equals CurrentMode. Clicks go to the parent through the Set* callbacks. The component keeps no
 * state of its own, so the highlight moves only when the parent passes a new CurrentMode.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ObmeRa.Shared.Enums;

namespace DungeonWorld.Controls.DW
{
    public class MasterButtons : ComponentBase
    {
        /// <summary>
        /// The active class repeats its colours under :hover, so the selected button keeps its dark
        /// look instead of taking the hover colour.
        /// </summary>
        private const string StyleBlock = @"<style>
	.ButtonsMenu {
    display: flex;
    flex-direction: column;
    gap: 5px;
    margin: 20px;
}
.MenuButton {
    background: #B9FDBF;
    cursor: pointer;
    width: 348px;
    height: 44px;
    display: flex;
    font-family: Roboto;
    font-size: 16px;
    justify-content: center;
    align-content: center;
    flex-wrap: wrap;
}
    .MenuButton:hover {
        background-color: #8FDE95;
        color: black;
    }
.activeMenuButton {
    background-color: #0E4A13;
    color: white;
}
    .activeMenuButton:hover {
        background-color: #0E4A13;
        color: white;
    }
</style>";

        [Parameter]
        public EventCallback SetPlayerManagement { get; set; }
        [Parameter]
        public EventCallback SetRunningGame { get; set; }
        [Parameter]
        public EventCallback SetNPCs { get; set; }

        [Parameter]
        public MainPageModes CurrentMode { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ButtonsMenu");
            // Each button takes four sequence numbers from its start (2 to 5, 7 to 10, 12 to 15),
            // so the starts are spaced five apart.
            AddMenuButton(builder, 2, MainPageModes.PlayersManagementMenu,
                EventCallback.Factory.Create<MouseEventArgs>(this, SetPlayerManagement), "PLAYER MANAGEMENT");
            AddMenuButton(builder, 7, MainPageModes.RunningGame,
                EventCallback.Factory.Create<MouseEventArgs>(this, SetRunningGame), "RUNNING GAME");
            AddMenuButton(builder, 12, MainPageModes.NPC,
                EventCallback.Factory.Create<MouseEventArgs>(this, () => { SetNPCs.InvokeAsync(); }), "NPCs");
            builder.CloseElement();
            builder.AddMarkupContent(17, StyleBlock);
        }

        private void AddMenuButton(RenderTreeBuilder builder, int sequence, MainPageModes mode, EventCallback<MouseEventArgs> onClick, string text)
        {
            builder.OpenElement(sequence, "div");
            // When CurrentMode is one of these three modes, exactly one button gets
            // activeMenuButton; any other mode leaves all three plain.
            builder.AddAttribute(sequence + 1, "class", "MenuButton " + (CurrentMode == mode ? "activeMenuButton" : ""));
            builder.AddAttribute(sequence + 2, "onclick", onClick);
            builder.AddContent(sequence + 3, text);
            builder.CloseElement();
        }
    }
}
