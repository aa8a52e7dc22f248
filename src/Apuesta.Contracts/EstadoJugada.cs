/*
 * Numeric bet states; zero, the int default, means pending.
 */
namespace Apuesta.Contracts;

public static class EstadoJugada
{
    public const int Anulada = -1;
    public const int Pendiente = 0;
    public const int Perdedora = 1;
    public const int Ganadora = 2;
}
