window.scrollToTop = function (element) {
    if (element) element.scrollTop = 0;
};
