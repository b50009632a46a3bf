using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DungeonWorld.Controls.UrbanShadows;
using ObmeRa.Shared.DW;

namespace DungeonWorld.Controls.DW
{
    /// <summary>
    /// One background: its title, its moves and its initial questions. A click on it picks it; the
    /// edit button, shown when both ShowEditButton and AllowEdit are set, asks to change it.
    /// </summary>
    public class BackgroundViewer : ComponentBase
    {
        [Parameter]
        public Background Background { get; set; } = new Background();

        [Parameter]
        public bool AllowEdit { get; set; }

        [Parameter]
        public bool ShowEditButton { get; set; }

        [Parameter]
        public EventCallback EditButtonClicked { get; set; }

        [Parameter]
        public EventCallback BackgroundClicked { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "BackgroundViewer");
            builder.AddAttribute(2, "onclick", BackgroundClicked);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "PaperSheetSubTittle d-flex align-items-center gap-2");
            builder.AddContent(5, Background.Title);
            if (ShowEditButton && AllowEdit)
            {
                builder.OpenElement(6, "img");
                builder.AddAttribute(7, "src", "imgs/DW/editIcon.png");
                builder.AddAttribute(8, "onclick", EditButtonClicked);
                // The edit button must not also count as a click on the background.
                builder.AddEventStopPropagationAttribute(9, "onclick", true);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.OpenComponent<DecodedString>(11);
            builder.AddAttribute(12, "Value", Background.Movements);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(13, "ul");
            foreach (var question in Background.InitialQuestions)
            {
                builder.OpenElement(14, "li");
                builder.AddContent(15, question);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
