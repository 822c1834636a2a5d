// The date picker's client side (008's DateTimePicker): the server reads the time from the hidden field, so the
// hidden field follows the time list; a cleared date clears the time.
function onTimeSelectExit(time, dateId, hiddenId) {
    document.getElementById(hiddenId).value = time.value;
}

function checkDate(date, timeId, hiddenId) {
    var time = document.getElementById(timeId);
    if (date.value.replace(/[_\/\s]/g, "") === "") {
        time.selectedIndex = 0;
    }
    document.getElementById(hiddenId).value = time.value;
}
