/*
 * Draws a clickable, image-based checkbox whose picture is picked from the pair of Value and
 * Style. A click goes to the parent's Clicked callback, or, when none is bound, flips the
 * component's own Value. Diamond boxes ignore clicks. A pair with no image, such as an unchecked
 * RED box, renders nothing at all.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace DungeonWorld.Controls.UrbanShadows
{
    public class RedCheckBox : ComponentBase
    {
        /// <summary>
        /// Written as a valueless attribute on the img, which is the form Blazor CSS isolation uses
        /// to tie scoped styles to a component's elements.
        /// </summary>
        private const string CssScope = "b-oz0rz4s90m";
        /// <summary>
        /// Used only for a checked RED box, which reuses the full diamond image and recolours it
        /// through this CSS filter chain.
        /// </summary>
        private const string RedFilter = "filter: invert(1) brightness(0.5) sepia(4) saturate(9.5) hue-rotate(316deg) brightness(0.8);";

        [Parameter]
        public bool Value { get; set; }

        [Parameter]
        public EventCallback Clicked { get; set; }

        [Parameter]
        public Styles Style { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var image = GetImage();
            if (image.Source == null)
                return;

            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InternalClick));
            // Stops the click from bubbling, so an enclosing element with its own onclick doesn't
            // also react when the box is toggled.
            builder.AddEventStopPropagationAttribute(2, "onclick", true);
            builder.AddAttribute(3, "class", image.CssClass);
            if (image.Filter != null)
            {
                builder.AddAttribute(4, "style", image.Filter);
            }
            builder.AddAttribute(5, "src", image.Source);
            builder.AddAttribute(6, CssScope);
            builder.CloseElement();
        }

        /// <summary>
        /// Returns the class, the image path and an optional inline filter; the discard arm gives
        /// all nulls, which BuildRenderTree treats as nothing to draw.
        /// </summary>
        private (string CssClass, string Source, string Filter) GetImage() => (Value, Style) switch
        {
            (false, Styles.White) => ("CheckBoxWhite", "imgs/US/CheckBoxWhite.svg", null),
            (false, Styles.Transparent) => ("CheckBoxTransparent", "imgs/US/CheckBoxTransparent.png", null),
            (false, Styles.Diamond) => ("CheckBoxTransparent Extrabig", "imgs/US/DiamondEmpty.png", null),
            (false, Styles.DiamondGray) => ("CheckBoxTransparent", "imgs/US/DiamondEmpty.png", null),
            (false, Styles.Circular) => ("CheckBoxTransparent", "imgs/US/CircularEmpty.png", null),
            (true, Styles.White) => ("CheckBoxWhite", "imgs/US/CheckBoxRED.svg", null),
            (true, Styles.Transparent) => ("CheckBoxTransparent", "imgs/US/CheckBoxRedTransparent.png", null),
            (true, Styles.Diamond) => ("CheckBoxTransparent Extrabig", "imgs/US/DiamondFull.png", null),
            (true, Styles.DiamondGray) => ("CheckBoxTransparent", "imgs/US/DiamondFullGray.png", null),
            (true, Styles.Circular) => ("CheckBoxTransparent", "imgs/US/CircularFull.png", null),
            (true, Styles.RED) => ("CheckBoxTransparent Extrabig", "imgs/US/DiamondFull.png", RedFilter),
            _ => (null, null, null)
        };

        private async Task InternalClick()
        {
            // Diamond is display-only: the click is dropped even when Clicked is bound.
            if (Style == Styles.Diamond)
                return;

            if (Clicked.HasDelegate)
            {
                await Clicked.InvokeAsync();
            }
            else
            {
                // Local toggle for unbound use; a later parent render that passes Value again
                // overwrites it.
                Value = !Value;
            }
        }

        public enum Styles
        {
            White,
            Transparent,
            Diamond,
            DiamondGray,
            Circular,
            RED
        }
    }
}
