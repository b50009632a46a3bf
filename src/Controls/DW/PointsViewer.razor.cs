using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DungeonWorld.Controls.UrbanShadows;
using ObmeRa.Shared.DW;
using ObmeRa.Shared.PbtA;
using VikingShared.DW;

namespace DungeonWorld.Controls.DW
{
    /// <summary>
    /// A titled row of boxes, one per point up to the maximum, the first ones marked. A click marks
    /// or unmarks a box and stores the change.
    /// </summary>
    public class PointsViewer : ComponentBase
    {
        [Inject]
        DWMainController Game { get; set; }

        [Parameter]
        public Points points { get; set; } = new Points();

        [Parameter]
        public DWPlayer Player { get; set; }

        [Parameter]
        public bool NonFixedWidth { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center gap-1");
            builder.AddAttribute(2, "style", NonFixedWidth ? "" : "width: 250px");
            builder.OpenElement(3, "div");
            builder.AddContent(4, points.Tittle);
            builder.CloseElement();
            for (int i = 1; i <= points.Max; i++)
            {
                int box = i;
                builder.OpenComponent<RedCheckBox>(5);
                builder.AddAttribute(6, "Style", RedCheckBox.Styles.White);
                builder.AddAttribute(7, "Value", box <= points.Value);
                builder.AddAttribute(8, "Clicked", EventCallback.Factory.Create(this, () => BoxClicked(box)));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// As with an item's uses, a box beyond the count adds a point and one at or below it takes
        /// one away.
        /// </summary>
        private async Task BoxClicked(int box)
        {
            points.Value += box > points.Value ? 1 : -1;
            await Game.StoreChangesOn(Player, $"{points.Tittle} = {points.Value}");
        }
    }
}
