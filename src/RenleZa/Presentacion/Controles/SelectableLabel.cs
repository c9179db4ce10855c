namespace RenleZa.Presentacion.Controles;

/// <summary>
/// Label whose text the user can select and copy. It adds nothing on its own: the platform
/// renderer registered for this type makes the native text selectable.
/// </summary>
public class SelectableLabel : Label
{
}
