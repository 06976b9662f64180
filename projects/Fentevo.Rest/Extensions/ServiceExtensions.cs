/*
 * Extension methods that wire up MVC XML formatting, an in-memory session, a custom authentication
 * scheme, an authorization fallback policy and static client files, plus helpers that shape action
 * results. The fallback policy delegates every decision to FileAccessChecker.Check, and
 * AddCodeksClientFiles initializes that checker before registering the static file middleware.
 * JsonResultWrapped nests any value under a property named "d" and serializes it with options
 * built per result, optionally adding a string converter and a date converter.
 */
using System.Runtime.Serialization.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Fentevo.Rest.Authentication;
using Fentevo.Rest.Authorization;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

namespace Fentevo.Rest.Extensions;

public static class ServiceExtensions
{
    public static void ConfigureXml(this IServiceCollection services)
    {
        services.AddMvc(config =>
        {
            // Without this flag MVC ignores a browser's Accept header, so XML would not be chosen
            // for browser requests.
            config.RespectBrowserAcceptHeader = true;
            config.InputFormatters.Add(new XmlSerializerInputFormatter(new MvcOptions()));
            config.OutputFormatters.Add(new XmlSerializerOutputFormatter());
        });
        // Non-nullable reference properties are then not implicitly treated as required during
        // model validation.
        services.AddControllers(options =>
            options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true);
    }

    public static void ConfigureSession(this IServiceCollection services)
    {
        // Session data therefore lives in this process's memory and is lost on restart.
        services.AddDistributedMemoryCache();
        services.AddSession(options =>
        {
            options.IdleTimeout = TimeSpan.FromHours(3);
            options.Cookie.HttpOnly = true;
            // An essential cookie is still set when a consent policy would otherwise block it.
            options.Cookie.IsEssential = true;
        });
    }

    public static void AddFentevoAuthenticationScheme(this IServiceCollection services)
    {
        // The scheme becomes the default, and its options are left at their defaults.
        services.AddAuthentication(FentevoAuthenticationScheme.SchemeName)
            .AddScheme<FentevoAuthenticationSchemeOptions, FentevoAuthenticationSchemeHandler>(FentevoAuthenticationScheme.SchemeName, opts => { });
    }
    public static void AddFentevoAuthorization(this IServiceCollection services)
    {
        services.AddSingleton<IAuthorizationMiddlewareResultHandler, FentevoAuthorizationMiddlewareResultHandler>();
        services.AddAuthorization(options =>
        {
            // The fallback policy covers only endpoints with no authorization metadata of their
            // own.
            options.FallbackPolicy = new AuthorizationPolicyBuilder()
                .RequireAssertion(FileAccessChecker.Check)
                .Build();
        });
    }

    public static void AddCodeksClientFiles(this IApplicationBuilder app, string clientFilesWebRoot)
    {
        FileAccessChecker.Initialize();
        app.UseStaticFiles(new StaticFileOptions() 
        { 
            FileProvider = new PhysicalFileProvider(clientFilesWebRoot) ,
            RequestPath = Microsoft.AspNetCore.Http.PathString.Empty,
            OnPrepareResponse = context => context.Context.Response.Headers["Cache-Control"] = "private, max-age=0, must-revalidate"
        });
    }

    public static OkObjectResult AsXml(this OkObjectResult objectResult)
    {
        // Only application/xml is offered, so an XML output formatter such as the one from
        // ConfigureXml must be registered.
        objectResult.ContentTypes = new MediaTypeCollection { new Microsoft.Net.Http.Headers.MediaTypeHeaderValue("application/xml") };
        return objectResult;
    }

    public static JsonResult JsonResultWrapped(this object value, bool msDate = true, bool dataContractJsonString = true) =>
        new JsonDataWrapper(value, dataContractJsonString, msDate);

    private class JsonDataWrapper : JsonResult
    {
        public JsonDataWrapper(object value, bool dataContractJsonString, bool msDate) : base(new InternalWrap() { d = value })
        {
            // This replaces any other settings value with fresh default options, so
            // application-wide JSON settings do not apply to this result.
            if (SerializerSettings is not JsonSerializerOptions)
            {
                SerializerSettings = new JsonSerializerOptions();
            }
            if (dataContractJsonString)
            {
                ((JsonSerializerOptions)SerializerSettings).Converters.Add(new FentevoJsonStringConverter());
            }
            if (msDate)
            {
                ((JsonSerializerOptions)SerializerSettings).Converters.Add(new JsonMicrosoftDateTimeConverter());
            }
        }

        private class InternalWrap
        {
            /// <summary>
            /// Default options keep property names unchanged, so a value of 5 serializes as
            /// {"d":5}.
            /// </summary>
            public object d { get; set; }
        }
    }

    private class FentevoJsonStringConverter : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert) => typeToConvert == typeof(string);

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) => new JsonStringConverter();

        private sealed class JsonStringConverter : JsonConverter<string>
        {
            private static readonly DataContractJsonSerializer serializer = new(typeof(string));

            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                // Strings are read unchanged; only writing uses the contract serializer.
                return reader.GetString();
            }

            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
            {
                using (var ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, value);
                    // The serializer's bytes, quotes included, go out as-is, so "a/b" is written
                    // as "a\/b".
                    writer.WriteRawValue(ms.ToArray());
                }
            }
        }
    }
}
