-- Esquema de seguridad que lee Permisos (MariaDB; en SQL Server llega por el stand-in).
CREATE TABLE Modulo (
    IdModulo INT PRIMARY KEY,
    NombreModulo VARCHAR(100) NOT NULL
);

CREATE TABLE Perfil (
    IdPerfil INT PRIMARY KEY,
    NombrePerfil VARCHAR(100) NOT NULL,
    IdModulo INT NOT NULL REFERENCES Modulo (IdModulo)
);

CREATE TABLE Laboratorio (
    IdLaboratorio INT PRIMARY KEY,
    Nombre VARCHAR(100) NOT NULL
);

CREATE TABLE Usuario (
    IdUsuario INT PRIMARY KEY,
    UserName VARCHAR(50) NOT NULL UNIQUE,
    IdPerfil INT NOT NULL REFERENCES Perfil (IdPerfil),
    IdLaboratorio INT NOT NULL REFERENCES Laboratorio (IdLaboratorio),
    IdEstatus INT NOT NULL,
    IdSucursal INT NOT NULL,
    Tema VARCHAR(50) NOT NULL
);

CREATE TABLE PermisoItem (
    IdPerfil INT NOT NULL REFERENCES Perfil (IdPerfil),
    IdItem INT NOT NULL,
    PermisoAcceso INT NOT NULL DEFAULT 0,
    PermisoAdicional1 INT NOT NULL DEFAULT 0,
    PermisoAdicional2 INT NOT NULL DEFAULT 0,
    PermisoAdicional3 INT NOT NULL DEFAULT 0,
    PermisoAdicional4 INT NOT NULL DEFAULT 0,
    PermisoAdicional5 INT NOT NULL DEFAULT 0,
    PermisoAdicional6 INT NOT NULL DEFAULT 0,
    PermisoAdicional7 INT NOT NULL DEFAULT 0,
    PermisoAdicional8 INT NOT NULL DEFAULT 0,
    PermisoAdicional9 INT NOT NULL DEFAULT 0,
    PermisoAdicional10 INT NOT NULL DEFAULT 0,
    PRIMARY KEY (IdPerfil, IdItem)
);

DELIMITER //
-- Primer conjunto: el módulo del usuario; segundo: su perfil.
CREATE PROCEDURE spObtenPerfilModulo(IN psUserName VARCHAR(50))
BEGIN
    SELECT m.IdModulo, m.NombreModulo
    FROM Usuario u
    JOIN Perfil p ON p.IdPerfil = u.IdPerfil
    JOIN Modulo m ON m.IdModulo = p.IdModulo
    WHERE u.UserName = psUserName;

    SELECT p.IdPerfil, p.NombrePerfil, u.IdLaboratorio, u.UserName, u.IdUsuario, u.IdEstatus,
           l.Nombre, u.IdSucursal, u.Tema
    FROM Usuario u
    JOIN Perfil p ON p.IdPerfil = u.IdPerfil
    JOIN Laboratorio l ON l.IdLaboratorio = u.IdLaboratorio
    WHERE u.UserName = psUserName;
END //

CREATE PROCEDURE spObtenPermisoItem(IN pnIdPerfil INT, IN pnIdItem INT)
BEGIN
    SELECT IdPerfil, IdItem, PermisoAcceso, PermisoAdicional1, PermisoAdicional2, PermisoAdicional3,
           PermisoAdicional4, PermisoAdicional5, PermisoAdicional6, PermisoAdicional7,
           PermisoAdicional8, PermisoAdicional9, PermisoAdicional10
    FROM PermisoItem
    WHERE IdPerfil = pnIdPerfil AND IdItem = pnIdItem;
END //
DELIMITER ;
