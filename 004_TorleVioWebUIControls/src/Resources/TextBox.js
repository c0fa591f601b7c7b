// Scripts del TextBox y del TextBoxNumeric: este archivo se incrusta con los dos nombres de recurso.
// Límite de caracteres de un TextBox multilínea (textarea no respeta maxlength).
function MaxNumber(box, max) {
    var key = window.event ? window.event.keyCode : 0;
    var edit = key === 8 || key === 9 || key === 46 || (key >= 35 && key <= 40);
    return max <= 0 || edit || box.value.length < max;
}

function MaxNumberChange(box, max) {
    if (max > 0 && box.value.length > max) box.value = box.value.substring(0, max);
}

// Validación del TextBoxNumeric: mode 0 con máscara (se quitan las comas), 1 con filtro.
function ValidNumber(box, mode) {
    var text = String(mode) === "0" ? box.value.replace(/,/g, "") : box.value;
    if (text === "" || /^-?\d+(\.\d+)?$/.test(text)) return true;
    box.value = "";
    return false;
}
