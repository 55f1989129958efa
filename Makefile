PORT ?= 8080
FASTCGI_PORT ?= $(shell expr $(PORT) + 1)
DATA ?= /tmp/titan-data
RUN_DIR := /tmp/titan-run-$(PORT)
BIN := src/bin

.PHONY: build run test

build: $(BIN)/BRADETO.Titan.Interop.dll $(BIN)/Telerik.Web.UI.dll

$(BIN)/BRADETO.Titan.Interop.dll: stubs/Titan.cs
	mkdir -p $(BIN)
	mcs -target:library -r:System.IO.Compression.dll -out:$@ $<

$(BIN)/Telerik.Web.UI.dll: stubs/Telerik.cs
	mkdir -p $(BIN)
	mcs -target:library -r:System.Web.dll -out:$@ $<

# The site on http://127.0.0.1:$(PORT)/: nginx in the foreground hands each request to fastcgi-mono-server4.
run: build
	mkdir -p $(RUN_DIR) $(DATA)
	[ -e $(DATA)/users.txt ] || cp -r stubs/data/. $(DATA)
	printf '%s\n' 'user www-data; pid $(RUN_DIR)/nginx.pid; error_log $(RUN_DIR)/error.log;' 'events {}' \
	  'http { access_log off; client_max_body_size 1g; server { listen 127.0.0.1:$(PORT); root $(CURDIR)/src;' \
	  'location / { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO ""; fastcgi_pass 127.0.0.1:$(FASTCGI_PORT);' \
	  'fastcgi_param SCRIPT_FILENAME $$document_root$$fastcgi_script_name; } } }' > $(RUN_DIR)/nginx.conf
	BRADETO_DATA=$(DATA) fastcgi-mono-server4 /applications=/:$(CURDIR)/src/ /socket=tcp:127.0.0.1:$(FASTCGI_PORT) & \
	  trap "kill $$!" EXIT INT TERM; nginx -c $(RUN_DIR)/nginx.conf -g 'daemon off;'

test: build
	dotnet restore tests --source /opt/nuget/packages
	dotnet test tests --no-restore
