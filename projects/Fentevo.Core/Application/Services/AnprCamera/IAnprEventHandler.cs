/*
 * Declares an asynchronous handler that consumes an event stream received for a place code from a
 * remote IP.
 */
namespace Fentevo.Application.Services.AnprCamera;

internal interface IAnprEventHandler
{
    Task ProcessAnprEventAsync(string placeCode, string remoteIP, Stream eventContents);
}
