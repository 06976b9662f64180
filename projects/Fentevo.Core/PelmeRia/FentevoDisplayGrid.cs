/*
 * Immutable column and row count that gives the size of a text display.
 */
namespace PelmeRia;

public class	FentevoDisplayGrid
{
	public	readonly	int	Columns;
	public	readonly	int	Rows;

	public	FentevoDisplayGrid(int columns, int rows)
	{
		Columns	=	columns;
		Rows	=	rows;
	}
}
