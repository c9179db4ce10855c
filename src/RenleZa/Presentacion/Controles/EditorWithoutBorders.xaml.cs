/*
 * An Editor subclass with no added members or behaviour.
 */
namespace RenleZa.Presentacion.Controles;

public class EditorWithoutBorders : Editor
{
	public EditorWithoutBorders()
	{
	}
}
