namespace Apuesta.Contracts;

using System;
using System.Collections.Generic;
using System.Linq;

public static class ReglasNumero
{
    // Separador de los tres números de una tripleta dentro de `jugada.numero`.
    public const char SeparadorTripleta = ',';

    // Apuestas con comodín ("*"): cada comodín vale por las diez cifras (51* = 510 al 519).
    public const char Comodin = '*';
    /// <summary>
    /// Two wildcards at most, so one bet expands to at most 100 numbers.
    /// </summary>
    public const int MaxComodines = 2;

    // Normaliza un número de apuesta según la configuración del tipo de juego.
    // Devuelve el número canónico (00, 0, 01..NumeroMaximo) o null si no es válido.
    public static string? Normalizar(string? entrada, int numeroMaximo, bool permiteCero, bool permiteDobleCero)
    {
        if (entrada is null)
        {
            return null;
        }

        var trimmed = entrada.Trim();
        // Only one or two characters pass, so "123" and "007" are rejected here; triples go
        // through NormalizarTriple instead.
        if (trimmed.Length == 0 || trimmed.Length > 2)
        {
            return null;
        }

        // The characters are checked against '0'–'9' rather than char.IsDigit. Signs and other
        // Unicode digits therefore fail before int.Parse, which cannot throw after this loop.
        foreach (var c in trimmed)
        {
            if (c < '0' || c > '9')
            {
                return null;
            }
        }

        // "00" and "0" are handled before parsing, because int.Parse would turn both into 0 and
        // lose the difference.
        if (trimmed == "00")
        {
            return permiteDobleCero ? "00" : null;
        }

        if (trimmed == "0")
        {
            // A lone "0" becomes "00" when only the double zero is allowed, and null when neither
            // is allowed.
            return permiteCero ? "0" : permiteDobleCero ? "00" : null;
        }

        var valor = int.Parse(trimmed);
        // Padding gives the canonical form: "7" and "07" both return "07". With NumeroMaximo 36,
        // "37" returns null.
        return valor >= 1 && valor <= numeroMaximo ? valor.ToString("00") : null;
    }

    public static string? Normalizar(string? entrada, TipoJuegoDto? tipo)
    {
        if (tipo is null)
        {
            return null;
        }

        // Un juego de triple acepta también números de tres cifras, antes que la regla normal.
        if (tipo.EsTriple && NormalizarTriple(entrada) is { } triple)
        {
            return triple;
        }

        // Non-triple types, and triple types given an entry that is not three digits, fall through
        // to the two-digit rule.
        return Normalizar(entrada, tipo.NumeroMaximo, tipo.PermiteCero, tipo.PermiteDobleCero);
    }

    public static string? Normalizar(string? entrada, int numeroMaximo, bool permiteCero, bool permiteDobleCero, IEnumerable<string>? letrasComodin)
    {
        var numero = Normalizar(entrada, numeroMaximo, permiteCero, permiteDobleCero);
        // The numeric rule always wins. Letters are only tried after it fails and a letter list
        // exists, so a null list means numbers only.
        if (numero is not null || letrasComodin is null)
        {
            return numero;
        }

        var letra = NormalizarLetra(entrada);
        // Contains is case-sensitive, and NormalizarLetra returns upper case. With ["A","B"], "b"
        // returns "B"; with ["b"], nothing matches.
        return letra is not null && letrasComodin.Contains(letra) ? letra : null;
    }

    // Comodín: el número lleva "*" en lugar de alguna cifra.
    public static bool TieneComodin(string? entrada) => entrada is not null && entrada.IndexOf(Comodin) >= 0;

    // Expansión de una apuesta con comodín: cada combinación concreta que el
    // vendedor está apostando. Null cuando el número no es válido con comodín.
    public static List<string>? ExpandirComodin(string? entrada)
    {
        if (entrada is null)
        {
            return null;
        }

        var trimmed = entrada.Trim();
        // Only two- or three-character entries qualify, so "*" alone and "1**2" return null.
        if (trimmed.Length < 2 || trimmed.Length > 3)
        {
            return null;
        }

        var comodines = 0;
        foreach (var c in trimmed)
        {
            if (c == Comodin)
            {
                comodines++;
            }
            else if (c < '0' || c > '9')
            {
                return null;
            }
        }

        // An entry with no wildcard returns null here, and "***" exceeds MaxComodines.
        if (comodines == 0 || comodines > MaxComodines)
        {
            return null;
        }

        // Builds left to right from one empty prefix. Each wildcard multiplies the list by ten and
        // each digit is appended to every entry: "5*" gives 50 to 59, "**" gives 00 to 99, "1*3"
        // gives 103 to 193.
        var expandido = new List<string> { string.Empty };
        foreach (var c in trimmed)
        {
            var siguientes = new List<string>(expandido.Count * (c == Comodin ? 10 : 1));
            foreach (var actual in expandido)
            {
                if (c == Comodin)
                {
                    for (var digito = '0'; digito <= '9'; digito++)
                    {
                        siguientes.Add(actual + digito);
                    }
                }
                else
                {
                    siguientes.Add(actual + c);
                }
            }
            expandido = siguientes;
        }

        // The expansions are not checked against any game's range or zero flags here.
        return expandido;
    }

    // Todas las combinaciones de las cifras de un número de dos o tres cifras; las
    // repetidas se cuentan una sola vez. Null si no es un número de dos o tres cifras.
    public static List<string>? Permutaciones(string? entrada)
    {
        if (entrada is null)
        {
            return null;
        }

        var trimmed = entrada.Trim();
        // Only two- or three-character entries are permuted.
        if (trimmed.Length < 2 || trimmed.Length > 3)
        {
            return null;
        }

        foreach (var c in trimmed)
        {
            if (c < '0' || c > '9')
            {
                return null;
            }
        }

        var resultado = new List<string>();
        // The local function takes each remaining digit in turn as the next one. Contains skips
        // repeats, so "12" gives 12 and 21, while "112" gives 112, 121 and 211 instead of six
        // entries.
        void Permutar(string prefijo, string resto)
        {
            if (resto.Length == 0)
            {
                if (!resultado.Contains(prefijo))
                {
                    resultado.Add(prefijo);
                }

                return;
            }

            for (var i = 0; i < resto.Length; i++)
            {
                Permutar(prefijo + resto[i], resto.Remove(i, 1));
            }
        }

        Permutar(string.Empty, trimmed);
        // Order follows the recursion, so the entry itself always comes first.
        return resultado;
    }

    // Triple: un número de tres cifras.
    public static string? NormalizarTriple(string? entrada)
    {
        if (entrada is null)
        {
            return null;
        }

        var t = entrada.Trim();
        // Exactly three characters after trimming. Leading zeros are kept, so "007" is valid and
        // returned as typed.
        if (t.Length != 3)
        {
            return null;
        }

        for (var i = 0; i < 3; i++)
        {
            if (t[i] < '0' || t[i] > '9')
            {
                return null;
            }
        }

        return t;
    }

    // Triple exacto, sin espacios alrededor.
    public static bool EsTriple(string? numero) => NormalizarTriple(numero) is not null && numero!.Length == 3;

    // El terminal de un triple ("123" → "23").
    public static string? TerminalDeTriple(string? triple)
        => EsTriple(triple) ? triple!.Substring(1) : null;

    public static string? NormalizarLetra(string? entrada)
    {
        if (entrada is null)
        {
            return null;
        }

        var trimmed = entrada.Trim();
        // Returns one upper-case letter A to Z: "a" and " A " both give "A", while digits and
        // accented letters give null.
        if (trimmed.Length != 1)
        {
            return null;
        }

        var letra = char.ToUpperInvariant(trimmed[0]);
        return letra is >= 'A' and <= 'Z' ? letra.ToString() : null;
    }

    /// <summary>
    /// Does no trimming or case change, so only an already normalized letter passes; "a" returns
    /// false.
    /// </summary>
    public static bool EsLetra(string? numero) => numero is { Length: 1 } && numero[0] is >= 'A' and <= 'Z';

    // Normaliza una tripleta: exactamente TRES números válidos (según la regla del
    // juego) separados por coma, guion, espacio, punto y coma o barra, sin repetirse.
    // Devuelve la forma canónica "ab,cd,ef" o null si no es válida.
    public static string? NormalizarTripleta(string? entrada, int numeroMaximo, bool permiteCero, bool permiteDobleCero)
    {
        if (string.IsNullOrWhiteSpace(entrada))
        {
            return null;
        }

        // Any mix of the five separators works, and empty pieces from doubled separators are
        // dropped: "5 - 12/30" yields three parts.
        var partes = entrada!.Split(new[] { SeparadorTripleta, '-', ' ', ';', '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (partes.Length != 3)
        {
            return null;
        }

        var normalizados = new List<string>(3);
        foreach (var parte in partes)
        {
            var n = Normalizar(parte, numeroMaximo, permiteCero, permiteDobleCero);
            // Each part uses the two-digit rule, so triples and letters never form a tripleta. A
            // repeat after normalizing, as in "7,07,20", returns null.
            if (n is null || normalizados.Contains(n))
            {
                return null;
            }

            normalizados.Add(n);
        }

        // Entry order is kept, not sorted: "30 5 12" becomes "30,05,12", and the same numbers
        // typed in another order produce a different string.
        return string.Join(SeparadorTripleta.ToString(), normalizados);
    }

    /// <summary>
    /// Splits a canonical tripleta back into its parts; null or empty input gives an empty array.
    /// </summary>
    public static string[] PartesTripleta(string? tripletaNormalizada)
        => (tripletaNormalizada ?? string.Empty).Split(new[] { SeparadorTripleta }, StringSplitOptions.RemoveEmptyEntries);

    // Todos los números jugables de un juego según su configuración.
    public static IEnumerable<string> Todos(int numeroMaximo, bool permiteCero, bool permiteDobleCero)
    {
        // Yields "0", then "00", then 01 to NumeroMaximo, the same order Orden sorts them in.
        if (permiteCero)
        {
            yield return "0";
        }

        if (permiteDobleCero)
        {
            yield return "00";
        }

        // A NumeroMaximo of 0 or less yields only the zeros allowed.
        for (var i = 1; i <= numeroMaximo; i++)
        {
            yield return i.ToString("00");
        }
    }

    // Orden canónico: 0, 00, luego 1 a NumeroMaximo. Usado para listar números.
    public static int Orden(string? numero)
    {
        // Sort keys: "0" gives -2, "00" gives -1, and two-digit numbers give their value. Letters
        // give 1000 plus the character code ("A" gives 1065), and triples give 10000 plus their
        // value ("123" gives 10123). Anything else gives int.MaxValue, which puts it last.
        if (numero == "0")
        {
            return -2;
        }

        if (numero == "00")
        {
            return -1;
        }

        // El triple va después de los terminales.
        if (EsTriple(numero))
        {
            // Checked before int.TryParse; otherwise "123" would sort as 123 among the two-digit
            // numbers.
            return 10000 + int.Parse(numero!);
        }

        // Any other integer text, including signed values, sorts by its numeric value.
        if (int.TryParse(numero, out var valor))
        {
            return valor;
        }

        // Las letras de las terminales van después de los números.
        return EsLetra(numero) ? 1000 + numero![0] : int.MaxValue;
    }

    // Compara si dos colecciones contienen exactamente el mismo conjunto de números: sin duplicados ni faltantes.
    public static bool SonMismosNumeros(IEnumerable<string> a, IEnumerable<string> b)
        => a.OrderBy(x => x).SequenceEqual(b.OrderBy(x => x));
}
