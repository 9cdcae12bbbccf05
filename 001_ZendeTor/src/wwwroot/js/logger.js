// Shows a message in #error-logger for three seconds.
let fadeTimer;

function FadeAnimation(text) {
    const logger = document.getElementById('error-logger');
    if (!logger) return;
    logger.textContent = text;
    logger.classList.add('show');
    clearTimeout(fadeTimer);
    fadeTimer = setTimeout(() => logger.classList.remove('show'), 3000);
}
