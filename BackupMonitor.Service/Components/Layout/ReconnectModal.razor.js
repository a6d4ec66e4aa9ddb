// Shows the reconnect dialog while the circuit is lost and retries on the button.
const reconnectModal = document.getElementById("components-reconnect-modal");

reconnectModal.addEventListener("components-reconnect-state-changed", event => {
    const state = event.detail.state;
    reconnectModal.className = "components-reconnect-" + state;
    if (state === "show" && !reconnectModal.open) reconnectModal.showModal();
    else if (state === "hide") reconnectModal.close();
    else if (state === "rejected") location.reload();
});

document.getElementById("components-reconnect-button").addEventListener("click", async () => {
    if (!await Blazor.reconnect()) location.reload();
});
