-- Tables and procedures that the data access tests call.
CREATE TABLE prueba (
    id INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(50) NOT NULL UNIQUE,
    monto DECIMAL(12,2) NULL
);

DELIMITER //
CREATE PROCEDURE spListaPrueba()
BEGIN
    SELECT id, nombre, monto FROM prueba ORDER BY id;
END //

CREATE PROCEDURE spBuscaPrueba(IN pNombre VARCHAR(50))
BEGIN
    SELECT id, nombre, monto FROM prueba WHERE nombre = pNombre;
END //

CREATE PROCEDURE spAltaPrueba(IN pNombre VARCHAR(50), IN pMonto DECIMAL(12,2))
BEGIN
    INSERT INTO prueba (nombre, monto) VALUES (pNombre, pMonto);
END //

CREATE PROCEDURE spAltaFalla(IN pNombre VARCHAR(50))
BEGIN
    INSERT INTO prueba (nombre) VALUES (pNombre);
    SIGNAL SQLSTATE '45000' SET MYSQL_ERRNO = 50001, MESSAGE_TEXT = 'Falla de prueba';
END //

CREATE PROCEDURE spDosConjuntos()
BEGIN
    SELECT 1 AS uno;
    SELECT 'a' AS letra UNION ALL SELECT 'b';
END //

CREATE PROCEDURE spEco(IN pFecha DATETIME, IN pMonto DECIMAL(12,2), OUT pTotal INT)
BEGIN
    SET pTotal = 1;
    SELECT pFecha AS fecha, pMonto AS monto;
END //
DELIMITER ;
