/* Stand-in for the portal client library: only the members that the views' scripts call, on jQuery and SweetAlert 1.x. */
"use strict";

(function ($) {
    const forms = {};
    let lastId = 0;

    const formatValue = function (value, type) {
        if (value === null || value === undefined) {
            return "";
        }
        if (type === "datetime" || type === "DateModified") {
            const date = new Date(value);
            return isNaN(date) ? String(value) : date.toLocaleString();
        }
        return String(value);
    };

    const ownFields = function ($form) {
        return $form.find("[name]").filter(function () {
            return $(this).closest("form")[0] === $form[0] && $(this).attr("name").indexOf("__") !== 0;
        });
    };

    // "flexrow_{0}".format(id)
    String.prototype.format = function () {
        const args = arguments;
        return this.replace(/\{(\d+)\}/g, (match, index) => args[index] === undefined ? match : args[index]);
    };

    // [{Id: 1, Label: "a"}].asOptions({text: "Label", value: "Id"}): option elements
    Object.defineProperty(Array.prototype, "asOptions", {
        value: function (fields) {
            return this.map(item => $("<option/>").attr("value", item[fields.value]).text(item[fields.text]));
        }
    });

    const app = window.app = {
        uniqueId: function (prefix) {
            return (prefix || "id") + (++lastId);
        },

        // POST the data as JSON; resolves with {response}, also when the request itself failed.
        ajax: function (options) {
            return new Promise(function (resolve) {
                $.ajax({
                    url: options.url,
                    type: "POST",
                    contentType: "application/json",
                    data: JSON.stringify(options.data || {}),
                    dataType: "json",
                    headers: {"X-Requested-With": "XMLHttpRequest"}
                }).then(response => resolve(response), xhr => resolve(xhr.responseJSON && xhr.responseJSON.Error ? xhr.responseJSON : {
                    Succes: false,
                    Error: "Request failed: " + xhr.status + " " + xhr.statusText
                }));
            }).then(function (response) {
                if (response.Succes && options.onSucces) {
                    options.onSucces(response);
                } else if (!response.Succes && options.onError) {
                    options.onError(response);
                }
                return {response: response};
            });
        },

        // alertBox(title, text, type) or alertBox(swalOptions, callback)
        alertBox: function (title, text, type) {
            return typeof title === "object" ? swal(title, text) : swal(title, text, type);
        },

        // A file the server sends as an attachment.
        download: function (url) {
            $("<a/>").attr({href: url, download: ""}).appendTo("body").each(function () { this.click(); }).remove();
        },

        // Shown by the browser when it can, otherwise saved.
        downloadInlineOrAttached: function (url) {
            $("<a/>").attr({href: url, target: "_blank"}).appendTo("body").each(function () { this.click(); }).remove();
        }
    };

    // Forms: the html of a DynamicForm under a name; each create() makes a copy with its own uid.
    $.fn.registerForm = function (name, definition) {
        forms[name] = definition;
        return this;
    };

    $.fn.resolveForm = function (name) {
        const definition = forms[name];
        if (!definition) {
            return Promise.reject("Form " + name + " is not registered");
        }
        return Promise.resolve({
            create: function (options) {
                options = $.extend({}, options);
                const uid = app.uniqueId("form");
                const $nodes = $($.parseHTML(definition.html.split("{{uid}}").join(uid), document, true));
                const $form = $nodes.filter("form").first().attr("data-uid", uid);
                const handler = createHandler($form, options);

                $form.data({cmsHandler: handler, cmsFormData: options.formData || {}})
                    .on("submit", event => event.preventDefault());
                $.each(options.events || {}, (name, callback) => $form.on(name, callback));
                handler.fill(options.data || {});
                return $form;
            }
        });
    };

    const createHandler = function ($form, options) {
        return {
            options: options,
            // Puts the data into the form's own fields and keeps it as the form's data source.
            fill: function (data) {
                $form.data("cmsDataSource", $.extend({}, $form.data("cmsDataSource"), data));
                ownFields($form).each(function () {
                    const name = $(this).attr("name");
                    if (!(name in data)) {
                        return;
                    }
                    const value = data[name];
                    if (this.type === "checkbox") {
                        this.checked = value === true;
                    } else if (/^(INPUT|SELECT|TEXTAREA)$/.test(this.tagName)) {
                        $(this).val(value === null || value === undefined ? "" : String(value));
                    } else {
                        $(this).text(formatValue(value, $(this).data("type")));
                    }
                });
                // The form's script binds "change" once the form is in the page.
                setTimeout(() => $(() => $form.trigger("change")));
            },
            // The data source with the current values of the form's fields.
            serialize: function () {
                const data = $.extend({}, $form.data("cmsDataSource"));
                ownFields($form).filter("input, select, textarea").each(function () {
                    data[this.name] = this.type === "checkbox" ? this.checked : (this.value === "" ? null : this.value);
                });
                return data;
            },
            ajax: function (request) {
                return app.ajax({url: request.url, data: this.serialize()});
            }
        };
    };

    $.fn.formHandler = function () {
        return this.data("cmsHandler");
    };

    $.fn.dataSource = function () {
        return this.data("cmsDataSource");
    };

    $.fn.formData = function () {
        return this.data("cmsFormData");
    };

    $.fn.isDisabled = function () {
        return this.closest(".disabled").length > 0;
    };

    $.fn.hasEvent = function (name) {
        const events = this[0] && $._data(this[0], "events");
        return !!(events && events[name]);
    };

    // setClick(fn) or setClick({validateForm: true}, fn): a click that is ignored while the element is disabled.
    $.fn.setClick = function (options, callback) {
        if (typeof options === "function") {
            callback = options;
            options = {};
        }
        return this.on("click", function (event) {
            event.preventDefault();
            event.stopPropagation();
            if ($(this).isDisabled()) {
                return;
            }
            const form = $(this).closest("form")[0];
            if (options.validateForm && form && !form.reportValidity()) {
                return;
            }
            callback.call(this, event);
        });
    };

    // $form.overlay(options).show(); $(this).overlay().close()
    $.fn.overlay = function (options) {
        const $element = this.first();
        if (options === undefined) {
            return $element.data("cmsOverlay") || $element.closest(".overlay").data("cmsOverlay");
        }
        const $overlay = $("<div class='overlay'/>")
            .append($("<div class='overlay-box'/>").addClass(options.additionalClasses || options.additionClasses || "").append($element));
        const overlay = {
            show: function () {
                $overlay.appendTo("body");
                return overlay;
            },
            close: function () {
                $overlay.remove();
            }
        };
        $element.data("cmsOverlay", overlay);
        $overlay.data("cmsOverlay", overlay);
        return overlay;
    };

    // A file picker (and drop zone) that posts each file as FileUpload in its own request, as the views ask
    // (singleFileUploads), and hands each JSON response to onDone.
    $.fn.uploadElement = function (options) {
        const $element = this;
        const $input = $("<input type='file' class='hide'/>").attr("accept", options.accept || null)
            .prop("multiple", true);

        const send = function (file) {
            if (options.maxFileSize && file.size > options.maxFileSize) {
                app.alertBox("Oops", "The file is too large", "error");
                return;
            }
            const data = new FormData();
            data.append("FileUpload", file);
            options.onStart && options.onStart();
            $.ajax({
                url: options.url,
                type: "POST",
                data: data,
                processData: false,
                contentType: false,
                dataType: "json",
                headers: {"X-Requested-With": "XMLHttpRequest"},
                xhr: function () {
                    const xhr = new XMLHttpRequest();
                    xhr.upload.onprogress = e => e.lengthComputable && options.onProgress && options.onProgress(100 * e.loaded / e.total);
                    return xhr;
                }
            }).then(function (response) {
                if (!response.Succes) {
                    app.alertBox("Oops", response.Error || "Upload failed", "error");
                } else {
                    options.onDone && options.onDone(response);
                }
            }, function (xhr) {
                app.alertBox("Oops", "Upload failed: " + xhr.status + " " + xhr.statusText, "error");
            }).always(() => options.onFinish && options.onFinish());
        };

        const upload = function (files) {
            files = Array.from(files || []);
            if (files.length === 0 || $element.isDisabled()) {
                return;
            }
            files.forEach(send);
        };

        $element.after($input).setClick(() => $input.val("").trigger("click"));
        $input.on("change", function () {
            upload(this.files);
        });
        if (options.dropZone) {
            $(options.dropZone).on("drop", event => upload(event.originalEvent.dataTransfer && event.originalEvent.dataTransfer.files));
        }
        return this;
    };

    // A list: renders items with the template's columns, a hover menu and the onRenderViewDone callback.
    $.fn.autoloadmore = function (options) {
        const $ul = this.addClass("autoload").toggleClass("flexrow", options.layout === "Flexrow");
        const autoload = {
            options: options,
            renderListItem: function (data, autoload, formData) {
                const $li = $("<li/>").data("cmsDataSource", data);
                $.each(autoload.options.template || [], function () {
                    $li.append($("<span/>").text(formatValue(data[this.Field], this.ValueType)));
                });
                if ((options.hoverMenu || []).length > 0) {
                    const $menu = $("<span class='hoverMenu'/>").appendTo($li);
                    $.each(options.hoverMenu, function () {
                        const item = this;
                        $("<a href='#'/>").attr("title", item.title).append($("<i/>").addClass(item.icon))
                            .setClick(() => item.callback($li))
                            .appendTo($menu);
                    });
                }
                options.onRenderViewDone && options.onRenderViewDone($li);
                return $li;
            },
            // Column widths of a flex-row list as css.
            renderFlexrowsStyle: function (selector, template) {
                return $.map(template || [], (column, index) => "{0} > li > span:nth-child({1}) {flex: {2} 1 0; min-width: {3}; text-align: {4};}"
                    .format(selector, index + 1, column.Width || 1, column.MinWidth || "0", column.DisplayTextAlign || "left")).join("\n");
            }
        };
        $ul.data("autoloadmore", autoload);
        return $ul;
    };
})(jQuery);
