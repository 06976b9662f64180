/*
 * Stand-in for the native V9 controller SDK "jantarsdk" (a device driver) that 010's
 * SDKCommunication calls through SDKCommLineImportWrapper. It speaks no wire protocol and reaches
 * no device: a line is open from its creation until it is closed (Open opens it again), and a
 * controller added to a line answers on it. The controllers stand on the line's host and port (or
 * serial port), as devices do, and keep their tables in memory there for the life of the process,
 * so a line opened again to the same place finds them: what is written reads back, and what was
 * never written reads as zeros (in the events table as empty records: no event is there). A ping
 * answers the addresses of the controllers there (a controller's reader bus answers none), and
 * functions, wake-up checks and keep-alives succeed. A controller's application table names the
 * model the device is, at its Model field (0x20): JANTARSDK_MODEL from the environment, else 2A4
 * (a RexV9), as a controller reports its own model. What a call answers with data (a table read,
 * a ping) is handed back by V9CommLine_GetReplyData2, as SDKCommunication.GetReplyData fetches it.
 * Only the entry points SDKCommunication calls on the server's paths are here; results are
 * SDKV9Errors.
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SUCCESS 0
#define NO_CONTROLLER_WITH_ADDRESS -1
#define CONTROLLER_ALREADY_ATTACHED -4
#define NO_OR_BAD_REPLY -6
#define COMMUNICATION_NOT_CONNECTED -10
#define INVALID_DATA_LEN -23

/* SDKV9Table.TABLE_USERS: records of 32 bytes, the card the 32-bit word at 4, lowest byte first */
#define TABLE_USERS 1
#define USER_RECORD_SIZE 32
#define USER_CARD 4
/* SDKV9Table.TABLE_EVENTS: an empty event record is all 0xFF (TblEvents.HasEventData) */
#define TABLE_EVENTS 18
/* SDKV9Table.TABLE_APPLICATION: the model, 4 bytes at 0x20 (FentevoV9Definitions.DefApplication) */
#define TABLE_APPLICATION 13
#define APPLICATION_MODEL 0x20

struct table {
    int number;
    unsigned int size;
    unsigned char *data;
    struct table *next;
};

/* A controller: its place (the line's host and port, or serial port), address and tables. */
struct controller {
    char place[160];
    unsigned char address;
    struct table *tables;
    struct controller *next;
};

struct line {
    char place[160];
    int open;
    unsigned char added[256];
    unsigned char *reply;
    unsigned int reply_length;
};

static struct controller *controllers;

/* One lock for every call: lines are used from the server's threads. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static struct line *create_line(const char *name, unsigned int port)
{
    struct line *line = calloc(1, sizeof *line);
    snprintf(line->place, sizeof line->place, "%s:%u", name ? name : "", port);
    line->open = 1;
    return line;
}

void *V9CommLine_CreateSDKSocketCommunicationLine(int id, const char *hostName, unsigned short port, unsigned short readTimeout, int isSpider)
{
    return create_line(hostName, port);
}

void *V9CommLine_CreateSDKSocketCommunicationLineWithKey(int id, const char *hostName, unsigned short port, unsigned short readTimeout, int isSpider, const unsigned char *commKey)
{
    return create_line(hostName, port);
}

void *V9CommLine_CreateSDKSerialCommunicationLine(int id, const char *portName, unsigned int baudRate, unsigned char parity, unsigned char stopBits, unsigned short readTimeout)
{
    return create_line(portName, 0);
}

void *V9CommLine_CreateSDKSerialCommunicationLineWithKey(int id, const char *portName, unsigned int baudRate, unsigned char parity, unsigned char stopBits, unsigned short readTimeout, const unsigned char *commKey)
{
    return create_line(portName, 0);
}

/* The controllers stay where they are when a line to them is disposed. */
void V9CommLine_DisposeSDKCommunicationLine(struct line *line)
{
    free(line->reply);
    free(line);
}

/* The controller at the address on the line's place (called under the lock). */
static struct controller *find(struct line *line, unsigned char address)
{
    struct controller *controller;
    for (controller = controllers; controller; controller = controller->next)
        if (controller->address == address && strcmp(controller->place, line->place) == 0)
            return controller;
    return NULL;
}

int V9CommLine_Open(struct line *line)
{
    pthread_mutex_lock(&lock);
    line->open = 1;
    pthread_mutex_unlock(&lock);
    return SUCCESS;
}

void V9CommLine_Close(struct line *line)
{
    pthread_mutex_lock(&lock);
    line->open = 0;
    pthread_mutex_unlock(&lock);
}

int V9CommLine_IsConnected(struct line *line)
{
    return line->open;
}

/* The controller's table, made empty the first time it is asked for. */
static struct table *table_of(struct controller *controller, int number)
{
    struct table *table;
    for (table = controller->tables; table; table = table->next)
        if (table->number == number)
            return table;
    table = calloc(1, sizeof *table);
    table->number = number;
    table->next = controller->tables;
    controller->tables = table;
    return table;
}

/* The device's model in its application table. */
static void write_model(struct controller *controller)
{
    const char *model = getenv("JANTARSDK_MODEL");
    struct table *table = table_of(controller, TABLE_APPLICATION);
    table->size = APPLICATION_MODEL + 4;
    table->data = calloc(1, table->size);
    strncpy((char *)table->data + APPLICATION_MODEL, model && *model ? model : "2A4", 4);
}

int V9CommLine_AddController(struct line *line, unsigned char controllerAddress)
{
    int result = CONTROLLER_ALREADY_ATTACHED;
    pthread_mutex_lock(&lock);
    if (!find(line, controllerAddress)) {
        struct controller *controller = calloc(1, sizeof *controller);
        strcpy(controller->place, line->place);
        controller->address = controllerAddress;
        controller->next = controllers;
        controllers = controller;
        write_model(controller);
    }
    if (!line->added[controllerAddress]) {
        line->added[controllerAddress] = 1;
        result = SUCCESS;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* The controller added to the line at the address, or the error the line answers (called under
   the lock). */
static int reach(struct line *line, unsigned char address, struct controller **controller)
{
    if (!line->open)
        return COMMUNICATION_NOT_CONNECTED;
    *controller = line->added[address] ? find(line, address) : NULL;
    return *controller ? SUCCESS : NO_CONTROLLER_WITH_ADDRESS;
}

static void set_reply(struct line *line, unsigned int length, int fill)
{
    line->reply = realloc(line->reply, length ? length : 1);
    memset(line->reply, fill, length ? length : 1);
    line->reply_length = length;
}

int V9CommLine_GetReplyData2(struct line *line, unsigned char *data, int dataLen)
{
    int result = INVALID_DATA_LEN;
    pthread_mutex_lock(&lock);
    if (dataLen >= 0 && (unsigned int)dataLen <= line->reply_length) {
        memcpy(data, line->reply, dataLen);
        result = SUCCESS;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Answers the count of the controllers on the line's place; their addresses are the reply. */
int V9CommLine_Ping(struct line *line)
{
    int address, count = 0;
    pthread_mutex_lock(&lock);
    if (!line->open) {
        pthread_mutex_unlock(&lock);
        return COMMUNICATION_NOT_CONNECTED;
    }
    set_reply(line, 256, 0);
    for (address = 1; address < 256; address++)
        if (find(line, (unsigned char)address))
            line->reply[count++] = (unsigned char)address;
    line->reply_length = count;
    pthread_mutex_unlock(&lock);
    return count;
}

int V9CommLine_PingProtocolReaders(struct line *line, unsigned char address)
{
    struct controller *controller;
    int result;
    pthread_mutex_lock(&lock);
    result = reach(line, address, &controller);
    if (result == SUCCESS)
        set_reply(line, 0, 0);
    pthread_mutex_unlock(&lock);
    return result;
}

int V9CommLine_ExecuteFunction(struct line *line, unsigned char controllerAddress, unsigned char reader, int funct, unsigned char param, unsigned short atr)
{
    struct controller *controller;
    int result;
    pthread_mutex_lock(&lock);
    result = reach(line, controllerAddress, &controller);
    pthread_mutex_unlock(&lock);
    return result;
}

/* Answers the count of bytes read; the bytes are the reply. */
int V9CommLine_ReadTable2(struct line *line, unsigned char controllerAddress, int tableNumber, unsigned int offsetAddress, unsigned int dataLength, unsigned short atr, unsigned char param, unsigned int tableKey)
{
    struct controller *controller;
    int result;
    pthread_mutex_lock(&lock);
    result = reach(line, controllerAddress, &controller);
    if (result == SUCCESS) {
        struct table *table = table_of(controller, tableNumber);
        /* what was never written reads as zeros, in the events table as empty records */
        set_reply(line, dataLength, tableNumber == TABLE_EVENTS ? 0xFF : 0);
        if (offsetAddress < table->size)
            memcpy(line->reply, table->data + offsetAddress, table->size - offsetAddress < dataLength ? table->size - offsetAddress : dataLength);
        result = (int)dataLength;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int V9CommLine_WriteTable2(struct line *line, unsigned char controllerAddress, int tableNumber, unsigned int offsetAddress, unsigned int dataLength, const unsigned char *data, unsigned short atr, unsigned char param, unsigned int tableKey)
{
    struct controller *controller;
    int result;
    pthread_mutex_lock(&lock);
    result = reach(line, controllerAddress, &controller);
    if (result == SUCCESS) {
        struct table *table = table_of(controller, tableNumber);
        if (offsetAddress + dataLength > table->size) {
            table->data = realloc(table->data, offsetAddress + dataLength);
            memset(table->data + table->size, 0, offsetAddress + dataLength - table->size);
            table->size = offsetAddress + dataLength;
        }
        memcpy(table->data + offsetAddress, data, dataLength);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int V9CommLine_ClearTable(struct line *line, unsigned char controllerAddress, int tableNumber, unsigned char param)
{
    struct controller *controller;
    int result;
    pthread_mutex_lock(&lock);
    result = reach(line, controllerAddress, &controller);
    if (result == SUCCESS)
        table_of(controller, tableNumber)->size = 0;
    pthread_mutex_unlock(&lock);
    return result;
}

/* Answers the position of the card's record in the users table. */
int V9CommLine_FindCardInTable(struct line *line, unsigned char controllerAddress, unsigned int card)
{
    struct controller *controller;
    int result;
    pthread_mutex_lock(&lock);
    result = reach(line, controllerAddress, &controller);
    if (result == SUCCESS) {
        struct table *table = table_of(controller, TABLE_USERS);
        unsigned int position;
        result = NO_OR_BAD_REPLY;
        for (position = 0; (position + 1) * USER_RECORD_SIZE <= table->size; position++) {
            const unsigned char *record = table->data + position * USER_RECORD_SIZE + USER_CARD;
            if ((record[0] | record[1] << 8 | record[2] << 16 | (unsigned int)record[3] << 24) == card) {
                result = (int)position;
                break;
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int V9CommLine_CheckForWakeUp(struct line *line, unsigned char controllerAddress)
{
    return V9CommLine_ExecuteFunction(line, controllerAddress, 0, 0, 0, 0);
}

int V9CommLine_SendKeepAlive(struct line *line, unsigned char controllerAddress)
{
    return V9CommLine_ExecuteFunction(line, controllerAddress, 0, 0, 0, 0);
}
