/*
 * Reads and writes one stat on the injected player, the per-tab object the page's other controls
 * also hold, through GetStat and SetStat. Each change is saved by the injected controller to that
 * player's sheet file, with the stat's label and its new value as the log detail.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ObmeRa.Shared.DW;
using VikingShared.DW;

namespace DungeonWorld.Controls.DW
{
    /// <summary>
    /// One stat of the page's player: its label and its value, which the player edits. A change is
    /// stored, then UpdateUI is invoked.
    /// </summary>
    public class StatViewer : ComponentBase
    {
        [Inject]
        DWPlayer Player { get; set; }
        [Inject]
        DWMainController Game { get; set; }

        [Parameter]
        public DWStats Stat { get; set; }

        [Parameter]
        public EventCallback UpdateUI { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "StatViewer d-flex flex-column align-items-center");
            builder.OpenElement(2, "div");
            builder.AddContent(3, Stat.ToUI());
            builder.CloseElement();
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "style", "width: 50px");
            builder.AddAttribute(6, "value", BindConverter.FormatValue(Player.GetStat(Stat)));
            // The binder turns the box's text into an int before StatChanged runs.
            builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, async (int value) => await StatChanged(value), Player.GetStat(Stat)));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The stat is set before saving, so the saved JSON holds the new value, and UpdateUI waits
        /// until the file write has finished.
        /// </summary>
        private async Task StatChanged(int value)
        {
            Player.SetStat(Stat, value);
            await Game.StoreChangesOn(Player, $"Cambió {Stat.ToUI()} a {value}");
            await UpdateUI.InvokeAsync();
        }
    }
}
