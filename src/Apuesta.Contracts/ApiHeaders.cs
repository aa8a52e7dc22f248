/*
 * Names of the HTTP headers the client and server exchange: device id, app version, server time,
 * separate keys for the admin, reader and web channels, platform and player IP.
 */
namespace Apuesta.Contracts;

public static class ApiHeaders
{
public const string DeviceId = "X-Device-Id";
public const string AppVersion = "X-App-Version";
public const string ServerTime = "X-Server-Time";
public const string AdminKey = "X-Admin-Key";
public const string LectorKey = "X-Lector-Key";
public const string WebKey = "X-Web-Key";
public const string Plataforma = "X-App-Platform";
public const string JugadorIp = "X-Jugador-Ip";
}
