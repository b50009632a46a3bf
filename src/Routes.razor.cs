/*
 * Sends each URL to the routable page of this assembly that matches it, and renders that page
 * inside MainLayout by default.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using DungeonWorld.Shared.Layout;

namespace DungeonWorld
{
    public class Routes : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            builder.AddAttribute(1, "AppAssembly", typeof(Routes).Assembly);
            // The outer lambda receives the matched route data, and the inner one writes the
            // RouteView into the builder that Blazor passes.
            builder.AddAttribute(2, "Found", (RenderFragment<Microsoft.AspNetCore.Components.RouteData>)(routeData => found =>
            {
                found.OpenComponent<RouteView>(0);
                found.AddAttribute(1, "RouteData", routeData);
                found.AddAttribute(2, "DefaultLayout", typeof(MainLayout));
                found.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
