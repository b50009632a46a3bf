/*
 * Renders Value as raw markup after HTML-encoding it, turning line breaks and asterisk markers
 * into tags.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using System.Text.RegularExpressions;
using System.Web;

namespace DungeonWorld.Controls.UrbanShadows;

public class DecodedString : ComponentBase
{
	[Parameter]
	public string Value { get; set; }

	private string encoded { 
		get{ 
			// Replacing "**" before "*" keeps double markers intact: "*hi**" becomes "<b>hi</b>".
			return Regex.Replace(HttpUtility.HtmlEncode(Value),"\r?\n|\r","<br />").Replace("**","</b>").Replace("*","<b>");
		}
	}

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddContent(0, (MarkupString)encoded);
    }
}
