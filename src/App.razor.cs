/*
 * Renders the whole HTML document by hand: a head with the stylesheets and a HeadOutlet, then a
 * body with Routes and the Blazor script. HeadOutlet and Routes both get the same server render
 * mode, so the routed pages and the head content they set run over the live server connection, and
 * no HTML is rendered ahead of it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DungeonWorld
{
    /// <summary>
    /// The root document. Every page is interactive on the server, without prerendering.
    /// </summary>
    public class App : ComponentBase
    {
        /// <summary>
        /// One instance, made once for the type and shared by every render; prerender false means
        /// these components first render after the connection is open.
        /// </summary>
        private static readonly IComponentRenderMode Interactive = new InteractiveServerRenderMode(prerender: false);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<!DOCTYPE html>");
            builder.OpenElement(1, "html");
            builder.AddAttribute(2, "lang", "es");
            builder.OpenElement(3, "head");
            builder.AddMarkupContent(4, "<meta charset=\"utf-8\" />" +
                "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\" />" +
                "<base href=\"/\" />" +
                "<link rel=\"stylesheet\" href=\"bootstrap/css/bootstrap.min.css\" />" +
                "<link rel=\"stylesheet\" href=\"css/app.css\" />" +
                "<link rel=\"stylesheet\" href=\"DungeonWorld.styles.css\" />");
            builder.OpenComponent<HeadOutlet>(5);
            builder.AddComponentRenderMode(Interactive);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(6, "body");
            builder.OpenComponent<Routes>(7);
            builder.AddComponentRenderMode(Interactive);
            builder.CloseComponent();
            builder.AddMarkupContent(8, "<script src=\"_framework/blazor.web.js\"></script>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
