// Selección y resaltado de renglones del GridView, y desplazamiento horizontal en modo scroll.
function MouseDown(row, selectedClass) {
    var rows = row.parentNode.rows;
    for (var i = 0; i < rows.length; i++) {
        if (rows[i] !== row && rows[i].getAttribute("Selected") === "true") {
            rows[i].setAttribute("Selected", "false");
            rows[i].className = rows[i].getAttribute("OriginalClassName") || "";
        }
    }
    row.setAttribute("Selected", "true");
    row.className = selectedClass;
}

function MouseEnter(row, overClass) {
    if (row.getAttribute("Selected") !== "true") {
        row.className = overClass;
    }
}

function MouseLeave(row) {
    if (row.getAttribute("Selected") !== "true") {
        row.className = row.getAttribute("OriginalClassName") || "";
    }
}

// La barra inferior (footerScroll) mueve el encabezado fijo y el cuerpo.
function scrollHorizontal(div) {
    var header = document.getElementById("gHeader");
    var body = document.getElementById("bodyTable");
    if (header) header.scrollLeft = div.scrollLeft;
    if (body) body.scrollLeft = div.scrollLeft;
}
