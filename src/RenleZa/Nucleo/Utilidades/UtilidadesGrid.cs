/*
 * Maps 1-based element numbers onto pages of a fixed rows-by-columns grid, giving the page count,
 * the page, the slot within the page, the row and the column. ElementosPorPagina is recomputed
 * whenever Filas or Columnas is set. Every query divides by it or by Columnas, so both must be
 * non-zero.
 */
using System;

namespace RenleZa.Nucleo.Utilidades
{
    public class DefinicionGrid
    {
        private int filas;
        private int columnas;

        private int ElementosPorPagina;

        public int Filas
        {
            get
            {
                return filas;
            }

            set
            {
                filas = value;
                CalcularValoresGrid();
            }
        }

        public int Columnas
        {
            get
            {
                return columnas;
            }

            set
            {
                columnas = value;
                CalcularValoresGrid();
            }
        }

        public DefinicionGrid(int filas, int columnas)
        {
            // Setting Filas recalculates while columnas is still 0. The page size is correct once
            // Columnas has been set.
            Filas = filas;
            Columnas = columnas;

            CalcularValoresGrid();
        }

        private void CalcularValoresGrid()
        {
            ElementosPorPagina = (Filas * Columnas);            
        }

        public int NumeroPaginas(int numeroElementos)
        {
            // Rounds up: with 3 rows by 4 columns (12 per page), 25 elements need 3 pages.
            var numPag = (int)Math.Ceiling((double)numeroElementos / ElementosPorPagina);

            return numPag;
        }

        public int PaginaDeElemento(int numeroElemento)
        {
            // Element numbers start at 1, so with 12 per page element 12 is on page 1 and element
            // 13 on page 2.
            var numPag = (int)Math.Ceiling((double)numeroElemento / ElementosPorPagina);

            return numPag;
        }

        public int NumeroElementoEnPagina(int numeroElemento)
        {
            // The last slot of a page leaves remainder 0, which is mapped back to the page size.
            // With 12 per page, element 25 is slot 1 and element 24 is slot 12.
            var numElemEnPag =(int)(numeroElemento % ElementosPorPagina);
            if(numElemEnPag == 0)
            {
                numElemEnPag = ElementosPorPagina;
            }

            return numElemEnPag;
        }

        public int FilaEnPagina(int numeroElemento)
        {
            // With 4 columns, slot 12 falls in row 3 and slot 5 in row 2.
            var numFilaEnPagina = (int)Math.Ceiling((double)NumeroElementoEnPagina(numeroElemento) / Columnas);

            return numFilaEnPagina;
        }

        public int ColumnaEnPagina(int numeroElemento)
        {
            // Remainder 0 means the last column: with 4 columns, slot 12 is column 4 and slot 7 is
            // column 3.
            var numColumnaEnPagina = (int)(NumeroElementoEnPagina(numeroElemento) % Columnas);
            if(numColumnaEnPagina == 0)
            {
                numColumnaEnPagina = Columnas;
            }

            return numColumnaEnPagina;
        }
    }

    public class UtilidadesGrid
    {
        
    }
}
