-- Esquema del ejemplo (MariaDB): la tabla que llena el formulario y los datos de seguridad del usuario "demo".
CREATE TABLE Registro (
    IdRegistro INT AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(50) NOT NULL UNIQUE,
    Cantidad DECIMAL(12,2) NULL,
    Activo TINYINT(1) NOT NULL,
    Tipo VARCHAR(10) NOT NULL,
    Color VARCHAR(10) NOT NULL
);

DELIMITER //
CREATE PROCEDURE spGuardaRegistro(IN pNombre VARCHAR(50), IN pCantidad DECIMAL(12,2), IN pActivo TINYINT(1),
                                  IN pTipo VARCHAR(10), IN pColor VARCHAR(10))
BEGIN
    IF EXISTS (SELECT 1 FROM Registro WHERE Nombre = pNombre) THEN
        SIGNAL SQLSTATE '45000' SET MYSQL_ERRNO = 50001, MESSAGE_TEXT = 'Ya existe un registro con ese nombre';
    END IF;
    INSERT INTO Registro (Nombre, Cantidad, Activo, Tipo, Color) VALUES (pNombre, pCantidad, pActivo, pTipo, pColor);
END //

CREATE PROCEDURE spListaRegistros()
BEGIN
    SELECT IdRegistro, Nombre, Cantidad, IF(Activo, 'Sí', 'No') AS Activo, Tipo, Color FROM Registro ORDER BY IdRegistro;
END //
DELIMITER ;

INSERT INTO Modulo VALUES (1, 'Administración');
INSERT INTO Perfil VALUES (1, 'Administrador', 1);
INSERT INTO Laboratorio VALUES (1, 'Laboratorio Central');
INSERT INTO Usuario VALUES (1, 'demo', 1, 1, 1, 1, 'claro');
INSERT INTO PermisoItem (IdPerfil, IdItem, PermisoAcceso, PermisoAdicional1) VALUES (1, 1, 1, 1);
