/*
 * Minimal host: registers the module's services from this assembly, then runs its middleware.
 */
using System.Reflection;
using melroNix.saml;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddmelroNixServices(Assembly.GetExecutingAssembly());

var app = builder.Build();
app.UsejalveRenMiddleware();
app.Run();
