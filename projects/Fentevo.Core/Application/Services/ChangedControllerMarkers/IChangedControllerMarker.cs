/*
 * Contract with separate steps for collecting and for marking affected controllers.
 */
namespace Fentevo.Application.Services.ChangedControllerMarkers;

public interface IChangedControllerMarker
{
    public void CollectAffectedControllers();
    public void MarkAffectedControllers();
}
