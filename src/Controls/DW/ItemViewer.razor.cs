/*
 * Renders one equipment row of a player's sheet: diamonds for the loaded state, the item name as
 * text or an editable input, an optional explanation, and circles for uses or ammunition. Each
 * click or edit changes the bound Item in place, then calls Game.StoreChangesOn with the Player
 * and a short note. Only toggling the loaded state also fires UpdateUI. RedCheckBox draws every
 * box, and its Clicked callback leads back into the handlers here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Threading.Tasks;
using DungeonWorld.Controls.UrbanShadows;
using ObmeRa.Shared.DW;
using ObmeRa.Shared.PbtA;
using VikingShared.DW;

namespace DungeonWorld.Controls.DW
{
    public class ItemViewer : ComponentBase
    {
        /// <summary>
        /// Appended as raw markup after the root div on every render; it defines the classes used
        /// by the input, the explanation and dimmed items.
        /// </summary>
        private const string StyleBlock = @"<style>
	.ItemViewerNotSelected{
		opacity: 0.5;
	}
	.ItemViewerExplanation{
		font-size: 11px;
		opacity: 0.8;
		margin-left: 5px;
		line-height: 11px;
	}
	.Unselected{
		opacity:0.5;
	}
	.ItemViewerInput{
		background: transparent;
		border: none;
		border-bottom: 1px solid black;
	}
</style>";

        [Inject]
        DWMainController Game { get; set; }

        /// <summary>
        /// Item and Player start as fresh instances, so when a parent omits them the getters and
        /// render code read an empty object instead of null.
        /// </summary>
        [Parameter]
        public EquipementItem Item { get; set; } = new EquipementItem();

        [Parameter]
        public EventCallback UpdateUI { get; set; }

        [Parameter]
        public bool IsEditable { get; set; }

        [Parameter]
        public DWPlayer Player { get; set; } = new DWPlayer();

        [Parameter]
        public bool Wide100 { get; set; }

        /// <summary>
        /// Circle n shows as filled when Uses is at least n; with Uses = 2 the first two are filled
        /// and the third and fourth are empty.
        /// </summary>
        bool IsFirstUseDone => Item.Uses > 0;
        bool IsSecondUseDone => Item.Uses > 1;
        bool IsThirdUseDone => Item.Uses > 2;
        bool IsFourthUseDone => Item.Uses > 3;

        /// <summary>
        /// Circle n is drawn only when MaxUses reaches n, so MaxUses = 3 shows three circles and
        /// MaxUses = 0 shows none.
        /// </summary>
        private bool ShowFirstUses => Item.MaxUses >= 1;
        private bool ShowSecondUses => Item.MaxUses >= 2;
        private bool ShowThirdUses => Item.MaxUses >= 3;
        private bool ShowFourthUse => Item.MaxUses >= 4;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center " + (Wide100 ? "w-100 mx-3" : ""));

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "white-space: nowrap;");
            // Each AddCheckBox call takes four sequence numbers (4 to 7 here), which is why the
            // next start is 8.
            AddCheckBox(builder, 4, RedCheckBox.Styles.DiamondGray, Item.IsLoaded, Clicked);
            // A weight-2 item gets a second diamond bound to the same IsLoaded flag and handler,
            // so clicking either one toggles both.
            if (Item.Weight == 2)
            {
                AddCheckBox(builder, 8, RedCheckBox.Styles.DiamondGray, Item.IsLoaded, Clicked);
            }
            builder.CloseElement();

            if (IsEditable)
            {
                builder.OpenElement(12, "input");
                builder.AddAttribute(13, "class", "ItemViewerInput " + (Item.IsLoaded ? "" : "Unselected") + " " + (Wide100 ? "w-100" : ""));
                // Typing only writes Item.Name through the onchange binder; the change is stored
                // when the input loses focus, through the parameterless EditFinished.
                builder.AddAttribute(14, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, EditFinished));
                builder.AddAttribute(15, "value", BindConverter.FormatValue(Item.Name));
                builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder(this, value => Item.Name = value, Item.Name));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", Item.IsLoaded ? "" : "Unselected");
                builder.AddContent(19, Item.Name);
                builder.CloseElement();
            }

            // Only the empty string hides the explanation; any other value, whitespace included,
            // gets its own div.
            if (Item.Explanation != "")
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "ItemViewerExplanation");
                builder.AddContent(22, Item.Explanation);
                builder.CloseElement();
            }

            // Ammunition weapons always show two labelled circles tied to uses 1 and 2, whatever
            // MaxUses is, and skip the counter row below.
            if (Item.IsAmunitionWeapon)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "ms-1 d-flex align-items-center gap-1");
                AddCheckBox(builder, 25, RedCheckBox.Styles.Circular, IsFirstUseDone, () => BoxClicked(1));
                builder.AddMarkupContent(29, "<div>Poca munición</div>");
                AddCheckBox(builder, 30, RedCheckBox.Styles.Circular, IsSecondUseDone, () => BoxClicked(2));
                builder.AddMarkupContent(34, "<div>Sin munición</div>");
                builder.CloseElement();
            }

            // A Uses of -1 marks an item with no counter, so no circles are drawn.
            if (!Item.IsAmunitionWeapon && Item.Uses != -1)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "d-flex align-items-center");
                if (ShowFirstUses)
                {
                    AddCheckBox(builder, 37, RedCheckBox.Styles.Circular, IsFirstUseDone, () => BoxClicked(1));
                }
                if (ShowSecondUses)
                {
                    AddCheckBox(builder, 41, RedCheckBox.Styles.Circular, IsSecondUseDone, () => BoxClicked(2));
                }
                if (ShowThirdUses)
                {
                    AddCheckBox(builder, 45, RedCheckBox.Styles.Circular, IsThirdUseDone, () => BoxClicked(3));
                }
                if (ShowFourthUse)
                {
                    AddCheckBox(builder, 49, RedCheckBox.Styles.Circular, IsFourthUseDone, () => BoxClicked(4));
                }
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(53, StyleBlock);
        }

        /// <summary>
        /// Reserves sequence through sequence + 3 for one RedCheckBox; callers leave that gap so
        /// frame numbers stay unique and stable across renders.
        /// </summary>
        private void AddCheckBox(RenderTreeBuilder builder, int sequence, RedCheckBox.Styles style, bool value, Func<Task> clicked)
        {
            builder.OpenComponent<RedCheckBox>(sequence);
            builder.AddAttribute(sequence + 1, "Style", style);
            builder.AddAttribute(sequence + 2, "Value", value);
            builder.AddAttribute(sequence + 3, "Clicked", EventCallback.Factory.Create(this, clicked));
            builder.CloseComponent();
        }

        /// <summary>
        /// The loaded state is stored with a change note first, and only after that finishes is the
        /// parent told to refresh.
        /// </summary>
        private async Task Clicked()
        {
            Item.IsLoaded = !Item.IsLoaded;
            await EditFinished("Cambió " + Item.Name);
            await UpdateUI.InvokeAsync();
        }

        /// <summary>
        /// Needed because a method with an optional parameter can't convert to the Func&lt;Task&gt;
        /// the focus-out callback takes; it stores without a note.
        /// </summary>
        private async Task EditFinished()
        {
            await EditFinished(null);
        }

        private async Task EditFinished(string details = null)
        {
            await Game.StoreChangesOn(Player, details);
        }

        /// <summary>
        /// A click on a circle past the current count adds one use, and a click on a filled circle
        /// removes one, whichever circle it is. With Uses = 1, clicking circle 3 gives 2 and
        /// clicking circle 1 gives 0.
        /// </summary>
        private async Task BoxClicked(int i)
        {
            if(i > Item.Uses)
            {
                Item.Uses++;
            }
            else
            {
                Item.Uses--;
            }
            // Keeps the count within 0..MaxUses. For an ammunition weapon with MaxUses = 1 and
            // Uses = 1, clicking the second circle gives 2, which is clamped back to 1.
            Item.Uses = Math.Max(Item.Uses, 0);
            Item.Uses = Math.Min(Item.Uses, Item.MaxUses);
            await EditFinished($"{Item.Name} usado {Item.Uses} veces");
        }
    }
}
