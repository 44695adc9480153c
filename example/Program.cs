// The start of the library, as its COM client uses it: Example server service user password program [values...]
using System;
using System.Linq;
using KNmEthexBD;

class Program
{
    /// <summary>
    /// Nested object arrays are rendered recursively in braces; for example, {1, {"a", "b"}} prints
    /// as {1, {a, b}}. Other values go through Convert.ToString.
    /// </summary>
    static string Texto(object valor)
    {
        object[] arreglo = valor as object[];
        return arreglo != null ? "{" + string.Join(", ", arreglo.Select(Texto)) + "}" : Convert.ToString(valor);
    }

    static void Main(string[] args)
    {
        using (KNmEthex servidor = new KNmEthex())
        {
            servidor.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            int login = servidor.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Texto(salida) + (login == 1 ? " " + error : ""));
            // Any nonzero result ends the run; only 1 also prints the server's error text.
            if (login != 0) return;
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            // The values after args[4] become Generic's input and are also passed as the Params of
            // AS_GetRecords.
            object[] valores = args.Skip(5).ToArray<object>();
            int r = servidor.Generic(valores, out salida);
            Console.WriteLine("Generic: " + r + " " + Texto(salida));
            int registros;
            object parametros = valores, dueño = null;
            // args[4] serves both as the provider name here and as the program code for
            // ActualizarSalidas.
            object datos = servidor.AS_GetRecords(args[4], -1, out registros, 0, "", ref parametros, ref dueño);
            Console.WriteLine("AS_GetRecords: " + registros + " " + Texto(datos));
            servidor.ActualizarSalidas(args[4]);
            Console.WriteLine("ActualizarSalidas: " + args[4]);
        }
    }
}
