/*
 * Renders a collapsible column: a clickable title header above a list of MovementViewer
 * components, one per entry in Movements, each given the same IsLastMasterBox flag. Clicking the
 * header flips a private two-value status. While it is minimized, the body gets the Hidden class,
 * which the inline style collapses to zero height with overflow hidden, so the viewers stay
 * rendered but out of sight.
 */
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using ObmeRa.Shared.PbtA;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;

namespace DungeonWorld.Controls.UrbanShadows;

public class MovementCollection : ComponentBase
{
	[Parameter]
	public List<IMovement> Movements { get; set; } = new List<IMovement>();
	[Parameter]
	public string Tittle { get; set; } = "";

	[Parameter]
	public bool IsLastMasterBox { get; set; } = true;

	/// <summary>
	/// Starts expanded. It is a private field rather than a parameter, so a parent re-render
	/// passing new parameters does not reset it.
	/// </summary>
	private Status CurrentStatus  = Status.max;

	enum Status
    {
		max,
		min
    }

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "RunningGameColumn d-flex flex-column");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "PackHeader");
        // Blazor re-renders this component after an EventCallback handler returns, so flipping the
        // field is enough to add or drop the Hidden class.
        __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HeaderClicked));
        __builder.AddContent(5, Tittle);
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\r\n\t");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "CollectionBody " + (CurrentStatus == Status.min ? "Hidden" : ""));
        // The element and component sequence numbers repeat on each pass, and no key is set, so
        // items are matched to existing viewers by position.
        foreach (var movement in Movements)
        {
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "ListItem");
            __builder.OpenComponent<MovementViewer>(11);
            __builder.AddAttribute(12, "Movement", movement);
            __builder.AddAttribute(13, "IsLastMasterBox", IsLastMasterBox);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(14, "\r\n\r\n");
        __builder.AddMarkupContent(15, "<style>\r\n\t.PackHeader{\r\n\t\tfont-family: \'Alegreya SC\', serif;\r\n\t\tfont-size: 24px;\r\n\t\tfont-weight: 800;\r\n\t\tmargin-left: -12px;\r\n\t\tdisplay: flex;\r\n\t\tgap: 10px;\r\n\t\tpadding-bottom: 5px;\r\n\t\tcursor: pointer;\r\n\t}\r\n\r\n\t\t.PackHeader:hover {\r\n\t\t\tbackground-color: beige;\r\n\t\t}\r\n\t.Hidden{\r\n\t\theight: 0;\r\n\t\toverflow:hidden;\r\n\t}\r\n</style>");
    }

	private void HeaderClicked()
    {
		if(CurrentStatus == Status.min)
        {
			CurrentStatus = Status.max;
		}
        else
        {
			CurrentStatus = Status.min;

		}
    }
}
